/*
 * Builds and posts a new booking for the selected resource, and cancels either one resource item
 * or a whole booking. BookResource reads the search criteria, user, attendees, addons and
 * automatic addons from the shared Models.Shared.Instance state. It converts the wall-clock times
 * to UTC, assembles one BookingRequest whose first item is the resource and whose later items are
 * its addons, and posts it. On success it stores the answer in Booking, whose BookingId both
 * cancel methods send. When the server answers a cancel with the digital-coupon error on a tenant
 * with that feature, the cancel methods ask the user and retry on a yes. All three methods log
 * caught exceptions to App Center Crashes instead of throwing them.
 */
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Models.AutoAddons;
using ELBEREN.Models.Booking;
using ELBEREN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Version = System.Version;

namespace ELBEREN.ViewModels
{
    public partial class ResourceDetailViewModel : BaseViewModel
    {
        // Book Resource via API

        public async Task<bool> BookResource()
        {
            // IsBusy stays raised for the whole build-and-post, and both the success path and the
            // catch path lower it again before returning.
            IsBusy = true;

            // Stays false unless the server's answer passes the success check below, so any caught
            // exception makes the method return false.
            var resourcebooked = false;

            try
            {

                // Reuses an id already held in shared state when there is one, and otherwise makes
                // a fresh GUID. The same BookingId goes onto the request, the main item and every
                // addon item.
                var newBookingId = Models.Shared.Instance.BookingId ?? Guid.NewGuid().ToString();
                // The main item's id is chosen the same way. Attendees point at it as
                // BookingItemId, and addons point at it as ParentBookingItemId.
                var newBookingItemId = Models.Shared.Instance.BookingItemId ?? Guid.NewGuid().ToString();

                // This id is for the booker's own attendee row, while every other attendee gets
                // its own GUID inside the loop.
                var attendeeId = Guid.NewGuid().ToString();

                // Create Date/Time values
                var bookingDate = Models.Shared.Instance.SearchCriteria.BookingDate.Date;
                // Start and end are TimeSpans that are added to the midnight of the booking date
                // below.
                var startTime = Models.Shared.Instance.SearchCriteria.StartTime;
                var endTime = Models.Shared.Instance.SearchCriteria.EndTime;

                var beginning = bookingDate.Add(startTime);
                // An end earlier than the start is read as running past midnight. Example: booking
                // date D, start 22:00 and end 02:00 give 22:00 on D and 02:00 on D+1. Start 09:00
                // and end 11:00 both fall on D, and an end equal to the start stays on D, giving
                // zero length.
                var ending = endTime < startTime ? bookingDate.AddDays(1).Date.Add(endTime) : bookingDate.Add(endTime);
                

                // With a null or blank web app version, the three values stay unconverted
                // wall-clock times. In that case the addon and automatic addon blocks below add
                // nothing to the request.
                if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.WebAppVersion))
                {
                    // The Version constructor throws on a string it cannot parse, and the catch
                    // turns that into a false return.
                    var webAppVersion = new Version(Models.Shared.Instance.WebAppVersion);
                    var version = new Version(GeneralConstants.AppVersion_V9100);
                    // A server version at or above the constant converts times from the selected
                    // property's time zone, while older versions use the user's own time zone
                    // info. The addon blocks repeat this same choice.
                    if (webAppVersion >= version)
                    {
                        // SpecifyKind relabels the value as Unspecified without changing its ticks
                        // before it goes to the conversion service.
                        beginning = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(beginning, DateTimeKind.Unspecified), Models.Shared.Instance.SelectedPropertyTimeZone);
                        ending = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(ending, DateTimeKind.Unspecified), Models.Shared.Instance.SelectedPropertyTimeZone);
                        bookingDate = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(bookingDate, DateTimeKind.Unspecified), Models.Shared.Instance.SelectedPropertyTimeZone);
                    }
                    else
                    {
                        beginning = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(beginning, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo);
                        ending = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(ending, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo);
                        bookingDate = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(bookingDate, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo);
                    }
                }
                // The default booking type comes from a global setting. It is also reused as each
                // automatic addon's AutomaticAddonBookingType.
                var bookingType = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_DefaultBookingType");

                // Create Request
                BookingRequest bookingRequest = new BookingRequest()
                {
                    IsNew = true,
                    BookingId = newBookingId,
                    Title = BookingTitle,
                    BookerId = Models.Shared.Instance.User.AppUserId,
                    OwnerId = Models.Shared.Instance.User.AppUserId,
                    BookingStatus = "5f6065b2-d392-4b0e-a738-f16f71f1547e",
                    BookingType = bookingType,
                    BookingTimeZoneInfoId = "UTC",
                    StartTime = beginning,
                    EndTime = ending,
                    CreatedBy = Models.Shared.Instance.User.AppUserId,
                    Covers = Models.Shared.Instance.SearchCriteria.Capacity,
                    RegionId = "3eb4818b-2f9b-4d94-8877-1c99370e11f9",
                    UITypeId = "48075600-d350-4587-8652-a4b13e30b4d8",
                    Notes = BookingNotes,
                    BookingItems = new List<BookingItem>
                {
                    // Booking Item
                    new BookingItem()
                    {
                        // For the main resource item, setup minutes are subtracted from the start
                        // and breakdown minutes added to the end, with a null treated as 0.
                        // Example: start 09:00, end 10:00, Setup 15 and Breakdown 30 give
                        // StartWithSetUpTime 08:45 and FinishWithBreakDownTime 10:30.
                        IsNew = true,
                        BookingItemId = newBookingItemId,
                        BookingId = newBookingId,
                        BusyId = Models.Shared.Instance.BookingItemBusyId,
                        TimeZoneInfoId = "UTC",
                        Start = beginning,
                        StartWithSetUpTime = beginning.AddMinutes(0 - Resource.Setup.GetValueOrDefault()),
                        Finish = ending,
                        FinishWithBreakDownTime = ending.AddMinutes(Resource.Breakdown.GetValueOrDefault()),
                        PrimaryLocationId = Models.Shared.Instance.User.PrimaryPropertyId,
                        AreaId = Resource.AreaId,
                        PropertyId = Resource.PropertyId,
                        ResourceId = Resource.ResourceId,
                        Layout = Models.Shared.Instance.SearchCriteria.BookingLayoutId,
                        BookingItemStatusId = "5f6065b2-d392-4b0e-a738-f16f71f1547e",
                        CreatedBy = Models.Shared.Instance.User.AppUserId,
                        Covers = Models.Shared.Instance.SearchCriteria.Capacity,
                        UITypeId = "48075600-d350-4587-8652-a4b13e30b4d8",
                        DisplayOnReaderBoard = Resource.DisplayOnReaderBoard,
                        Price = Resource.Price
                    }
                }
                };

                // Add Attendees

                List<Attendee> attendees = new List<Attendee>();

                // The booker is always the first attendee, as an internal app user whose nested
                // AppUser has IsNew false. The booker's BookingRoleId differs from the one given
                // to the other attendees.
                attendees.Add(new Attendee
                {
                    BookingItemAttendeeId = attendeeId,
                    IsNew = true,
                    BookingItemId = newBookingItemId,
                    ForeignSystemContactId = Models.Shared.Instance.User.AppUserId,
                    BookingRoleId = "9856830b-ebd3-4f2a-b0eb-561c357f7e37",
                    AttendeeType = "1",
                    ExpectedTime = beginning,
                    ContactProviderId = "2",
                    IsExternal = false,
                    AppUser = new List<AppUser>
                        {
                            new AppUser
                            {
                                AppUserId = Models.Shared.Instance.User.AppUserId,
                                IsNew = false
                            }
                        }.ToArray()
                });
                // When the list is null, the booker stays the only attendee.
                if (Models.Shared.Instance.SelectedAttendeesList != null) {
                foreach (var attendee in Models.Shared.Instance.SelectedAttendeesList)
                {
                    // Entries whose IsVisible is false are not sent.
                    if (attendee.IsVisible)
                    {
                        // Only the exact string "AppUser" selects an internal attendee. Any other
                        // UserType, including null, is sent as an external visitor.
                        if (attendee.UserType == "AppUser")
                        {

                            {
                                // An internal attendee gets AttendeeType "1", ContactProviderId
                                // "2", IsExternal false and an AppUser entry keyed by the
                                // attendee's Id, using the shared non-booker role id.
                                attendees.Add(new Attendee
                                {
                                    BookingItemAttendeeId = Guid.NewGuid().ToString(),
                                    IsNew = true,
                                    BookingItemId = newBookingItemId,
                                    ForeignSystemContactId = attendee.Id,
                                    BookingRoleId = "deff0022-9cc0-4ab5-96b8-abb0993477db",
                                    AttendeeType = "1",
                                    ExpectedTime = beginning,
                                    ContactProviderId = "2",
                                    IsExternal = false,
                                    AppUser = new List<AppUser>
                                {
                                    new AppUser
                                    {
                                        AppUserId = attendee.Id,
                                        IsNew = false
                                    }
                                }.ToArray()
                                });
                            }
                        }
                        else
                        {

                            {
                                // A visitor gets AttendeeType "0", ContactProviderId "0" and
                                // IsExternal true. It carries an AttendeeVisitor entry keyed by
                                // the same Id instead of an AppUser entry.
                                attendees.Add(new Attendee
                                {
                                    BookingItemAttendeeId = Guid.NewGuid().ToString(),
                                    IsNew = true,
                                    BookingItemId = newBookingItemId,
                                    ForeignSystemContactId = attendee.Id,
                                    BookingRoleId = "deff0022-9cc0-4ab5-96b8-abb0993477db",
                                    AttendeeType = "0",
                                    ExpectedTime = beginning,
                                    ContactProviderId = "0",
                                    IsExternal = true,
                                    AttendeeVisitor = new List<AttendeeVisitor>
                                {
                                    new AttendeeVisitor
                                    {
                                        VisitorId = attendee.Id,
                                        IsNew = false
                                    }
                                }.ToArray()
                                });
                            }
                        }
                    }
                }

            }

            // Attendees go only on the first booking item, the resource itself. This runs before
            // any addons are appended, so index 0 is still the main item.
            bookingRequest.BookingItems[0].BookingItemAttendees = attendees.ToArray();

                // Create Addons
                if (Models.Shared.Instance.Addons != null && Models.Shared.Instance.Addons.Count() > 0)
                {
                    // Addons are added only when the list is non-empty and a web app version is
                    // known. The two branches differ only in the time zone used for conversion.
                    if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.WebAppVersion))
                    {
                        var webAppVersion = new Version(Models.Shared.Instance.WebAppVersion);
                        var version = new Version(GeneralConstants.AppVersion_V9100);
                        if (webAppVersion >= version)
                        {
                            // Each addon becomes a child BookingItem linked to the main item. Its
                            // four times come from the addon itself rather than from the search
                            // criteria, and its quantity, price, resource id and notes come from
                            // the addon too.
                            var addons = Models.Shared.Instance.Addons.Select(addon => new BookingItem()
                            {
                                BookingItemId = Guid.NewGuid().ToString(),
                                BookingId = newBookingId,
                                ResourceQuantity = addon.Quantity,
                                Price = addon.Price,
                                CreatedBy = Models.Shared.Instance.User.AppUserId,
                                UITypeId = "48075600-d350-4587-8652-a4b13e30b4d8",
                                Start = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.StartDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.SelectedPropertyTimeZone),
                                StartWithSetUpTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.StartWithSetUpDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.SelectedPropertyTimeZone),
                                Finish = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.EndDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.SelectedPropertyTimeZone),
                                FinishWithBreakDownTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.FinishWithBreakDownDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.SelectedPropertyTimeZone),
                                PrimaryLocationId = Models.Shared.Instance.User.PrimaryPropertyId,
                                PropertyId = Resource.PropertyId,
                                BookingItemStatusId = "5f6065b2-d392-4b0e-a738-f16f71f1547e",
                                ParentBookingItemId = newBookingItemId,
                                ResourceId = addon.AddOnId,
                                TimeZoneInfoId = "UTC",
                                Notes = addon.UserNotes,
                                IsNew = true
                            });
                            // Concat keeps the main item first and appends the addons in list
                            // order. The Select is lazy, so the GUIDs and time conversions are
                            // made here when ToList runs.
                            bookingRequest.BookingItems = bookingRequest.BookingItems.Concat(addons).ToList();
                        }
                        else
                        {
                            var addons = Models.Shared.Instance.Addons.Select(addon => new BookingItem()
                            {
                                BookingItemId = Guid.NewGuid().ToString(),
                                BookingId = newBookingId,
                                ResourceQuantity = addon.Quantity,
                                Price = addon.Price,
                                CreatedBy = Models.Shared.Instance.User.AppUserId,
                                UITypeId = "48075600-d350-4587-8652-a4b13e30b4d8",
                                Start = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.StartDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo),
                                StartWithSetUpTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.StartWithSetUpDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo),
                                Finish = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.EndDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo),
                                FinishWithBreakDownTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.FinishWithBreakDownDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo),
                                PrimaryLocationId = Models.Shared.Instance.User.PrimaryPropertyId,
                                PropertyId = Resource.PropertyId,
                                BookingItemStatusId = "5f6065b2-d392-4b0e-a738-f16f71f1547e",
                                ParentBookingItemId = newBookingItemId,
                                ResourceId = addon.AddOnId,
                                TimeZoneInfoId = "UTC",
                                Notes = addon.UserNotes,
                                IsNew = true
                            });
                            bookingRequest.BookingItems = bookingRequest.BookingItems.Concat(addons).ToList();
                        }
                    }
                }

                // Create Automatic Addons
                if (Models.Shared.Instance.ResourceAutoAddonsList != null && Models.Shared.Instance.ResourceAutoAddonsList.Count() > 0)
                {
                    // Automatic addons follow the same version and time zone rule as ordinary
                    // addons, and they are appended after them. The final order is main item, then
                    // addons, then automatic addons.
                    if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.WebAppVersion))
                    {
                        var webAppVersion = new Version(Models.Shared.Instance.WebAppVersion);
                        var version = new Version(GeneralConstants.AppVersion_V9100);
                        if (webAppVersion >= version)
                        {
                            // Each automatic addon books a quantity of 1, takes Cost as its price
                            // and has empty notes. It is flagged IsAutomaticAddon and carries its
                            // AutomaticAddonId and the default booking type read earlier.
                            var autoaddons = Models.Shared.Instance.ResourceAutoAddonsList.Select(addon => new BookingItem()
                            {
                                BookingItemId = Guid.NewGuid().ToString(),
                                BookingId = newBookingId,
                                ResourceQuantity = 1,
                                Price = addon.Cost,
                                CreatedBy = Models.Shared.Instance.User.AppUserId,
                                UITypeId = "48075600-d350-4587-8652-a4b13e30b4d8",
                                Start = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.StartDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.SelectedPropertyTimeZone),
                                StartWithSetUpTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.StartWithSetUpDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.SelectedPropertyTimeZone),
                                Finish = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.EndDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.SelectedPropertyTimeZone),
                                FinishWithBreakDownTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.FinishWithBreakDownDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.SelectedPropertyTimeZone),
                                PrimaryLocationId = Models.Shared.Instance.User.PrimaryPropertyId,
                                PropertyId = Resource.PropertyId,
                                BookingItemStatusId = "5f6065b2-d392-4b0e-a738-f16f71f1547e",
                                ParentBookingItemId = newBookingItemId,
                                ResourceId = addon.ResourceId,
                                TimeZoneInfoId = "UTC",
                                Notes = "",
                                IsNew = true,
                                IsAutomaticAddon = true,
                                AutomaticAddonBookingType = bookingType,
                                AutomaticAddonId = addon.AutomaticAddonId
                            });
                            bookingRequest.BookingItems = bookingRequest.BookingItems.Concat(autoaddons).ToList();
                        }
                        else
                        {
                            var autoaddons = Models.Shared.Instance.ResourceAutoAddonsList.Select(addon => new BookingItem()
                            {
                                BookingItemId = Guid.NewGuid().ToString(),
                                BookingId = newBookingId,
                                ResourceQuantity = 1,
                                Price = addon.Cost,
                                CreatedBy = Models.Shared.Instance.User.AppUserId,
                                UITypeId = "48075600-d350-4587-8652-a4b13e30b4d8",
                                Start = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.StartDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo),
                                StartWithSetUpTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.StartWithSetUpDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo),
                                Finish = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.EndDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo),
                                FinishWithBreakDownTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(addon.FinishWithBreakDownDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo),
                                PrimaryLocationId = Models.Shared.Instance.User.PrimaryPropertyId,
                                PropertyId = Resource.PropertyId,
                                BookingItemStatusId = "5f6065b2-d392-4b0e-a738-f16f71f1547e",
                                ParentBookingItemId = newBookingItemId,
                                ResourceId = addon.ResourceId,
                                TimeZoneInfoId = "UTC",
                                Notes = "",
                                IsNew = true,
                                IsAutomaticAddon = true,
                                AutomaticAddonBookingType = bookingType,
                                AutomaticAddonId = addon.AutomaticAddonId
                            });
                            bookingRequest.BookingItems = bookingRequest.BookingItems.Concat(autoaddons).ToList();
                        }
                    }
                }

                // Chargebacks are sent only when the client matter or the code lookup field is
                // shown and BookingChargebacks holds at least one entry. Otherwise Chargebacks is
                // left unset on the request.
                if (IsClientMatterVisible || IsCodeLookupVisible) {
                    if (BookingChargebacks.Count > 0) {
                        bookingRequest.Chargebacks = new List<BookingChargeback>();
                        foreach (var model in BookingChargebacks)
                        {
                            bookingRequest.Chargebacks.Add(model);
                        }
                    }
                }

                // Make API Call
                var result = await _client.PostJsonAsync<object, Booking>("/api/booking", bookingRequest).ConfigureAwait(false);

                // ConfigureAwait(false) lets the code after the post run off the UI thread, so
                // this and the later property changes may be raised from a background thread.
                IsBusy = false;

                // Success needs all three conditions: a non-null answer, a non-blank
                // ReferenceNumber and WasBookingProcessed being true.
                if (result != null && !string.IsNullOrWhiteSpace(result.ReferenceNumber) && result.WasBookingProcessed)
                {
                    // The stored answer becomes the Booking whose BookingId the cancel methods
                    // later send.
                    Booking = result;
                    // The shared automatic addon list and its flag are cleared only after a
                    // successful booking, so a failed attempt keeps them for another try.
                    Models.Shared.Instance.ResourceAutoAddonsList = null;
                    Models.Shared.Instance.IsResourceHasAutomaticAddons = false;
                    resourcebooked = true;
                }
                else
                {
                    // Only a null answer is reported to the exception endpoint. A non-null answer
                    // that fails the check returns false without a report.
                    if (result == null)
                    {
                        await _client.PostExceptionAsync<bool>("Booking returned null response", "Booking API Error", "").ConfigureAwait(false);
                    }
                    resourcebooked = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from building or posting is logged here, including a version parse
                // or time zone conversion failure, and the method then returns false.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            // This line is reached on both paths. On the success path IsBusy was already lowered
            // right after the post.
            IsBusy = false;
            return resourcebooked;
        }


        /// <summary>
        /// Cancels one resource item of the current booking. It returns 0 when the cancellation
        /// succeeds, or the server's error code otherwise. It returns -1 if an exception is
        /// caught, as when the server gives no answer.
        /// </summary>
        public async Task<int> MultiCancelBooking(string ID)
        {

            // The value stays -1 if an exception is caught before any branch assigns it.
            int IsMultibookingCancelled = -1;
            try
            {
                // The item to cancel is taken from ResourceItem.BookingItemId and the booking from
                // Booking.BookingId. The skip flag is sent with whatever value it holds, and the
                // confirmed retry below sets it to true.
                Booking result = await _client.PostJsonAsync<object, Booking>("/api/Booking/CancelSingleResource", new { APPUSERID = Models.Shared.Instance.User.AppUserId, BookingId = Booking.BookingId, UITYPEID = "48075600-d350-4587-8652-a4b13e30b4d8", BOOKINGITEMID = ResourceItem.BookingItemId, SKIPCUTOFFTIMEVALIDATIONFORDC = IsSkipCutOffTimeValidationForDC }).ConfigureAwait(false);

                // This method lowers IsBusy here but never raises it, unlike CancelBooking.
                IsBusy = false;

                // The coupon prompt appears only when the tenant has the feature enabled. With the
                // feature off, a coupon error answer falls through to the success check and then
                // to the error code branch.
                if (result.ErrorCode == (int)BookingErrors.DIGITAL_COUPON_BOOKING && Models.Shared.Instance.IsTenantDCFunctionalityEnabled)
                {
                    // DisplayAlert has to run on the main thread, and the earlier
                    // ConfigureAwait(false) may have resumed elsewhere. So the alert is posted to
                    // the main thread, and the TaskCompletionSource carries the user's yes or no
                    // back here.
                    var tcs = new TaskCompletionSource<bool>();
                    Device.BeginInvokeOnMainThread(async () => 
                        tcs.TrySetResult(await App.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.DigitalCouponBookingCancelation, MessageConstants.Alert_Yes, MessageConstants.Alert_No))
                    );
                    // Awaiting the task suspends this method until the user taps one of the two
                    // buttons.
                    if (await tcs.Task)
                    {
                        // When the user confirms, the request is sent again with the coupon
                        // cut-off check skipped, as CancelBooking does, and that call's result is
                        // returned.
                        IsSkipCutOffTimeValidationForDC = true;
                        return await MultiCancelBooking(ID);
                    }
                    else 
                    {
                        // Declining returns the coupon error code itself, so the caller sees a
                        // non-zero result.
                        IsMultibookingCancelled = result.ErrorCode;
                    }
                }
                else if (!string.IsNullOrWhiteSpace(result.ReferenceNumber) && result.WasBookingProcessed)
                {
                    // 0 is the success value the callers test for.
                    IsMultibookingCancelled = 0;
                }
                else
                {
                    // Any other failure passes the server's ErrorCode through unchanged.
                    IsMultibookingCancelled = result.ErrorCode;
                }
            }
            catch (Exception ex)
            {
                // This catch also receives the exception raised when result is null.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            // Every path that does not return through the retry reaches this line, and the retried
            // call lowers IsBusy itself.
            IsBusy = false;
            return IsMultibookingCancelled;
        }

        /// <summary>
        /// Cancels the whole current booking. It returns 0 when the cancellation succeeds, or the
        /// server's error code otherwise. It returns -1 if an exception is caught, as when the
        /// server gives no answer.
        /// </summary>
        public async Task<int> CancelBooking()
        {
            // Unlike MultiCancelBooking, this method raises IsBusy before posting.
            IsBusy = true;
            var IsbookingCancelled = -1;
            try
            {
                 // The request carries the same user, UI type id and skip flag as the single-item
                 // cancel, but no booking item id, so it targets the whole booking.
                 Booking result = await _client.PostJsonAsync<object, Booking>("/api/booking/cancelbooking", new { APPUSERID = Models.Shared.Instance.User.AppUserId, BookingId = Booking.BookingId, UITYPEID = "48075600-d350-4587-8652-a4b13e30b4d8", SKIPCUTOFFTIMEVALIDATIONFORDC = IsSkipCutOffTimeValidationForDC }).ConfigureAwait(false);
               
                IsBusy = false;

                // The prompt-and-retry flow matches MultiCancelBooking, except that here the
                // result is null-checked before ErrorCode is read.
                if (result != null && result.ErrorCode == (int)BookingErrors.DIGITAL_COUPON_BOOKING && Models.Shared.Instance.IsTenantDCFunctionalityEnabled)
                {
                    // The alert result is bridged back from the main thread exactly as in
                    // MultiCancelBooking.
                    var tcs = new TaskCompletionSource<bool>();
                    Device.BeginInvokeOnMainThread(async () =>
                        tcs.TrySetResult(await App.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.DigitalCouponBookingCancelation, MessageConstants.Alert_Yes, MessageConstants.Alert_No))
                    );
                    if (await tcs.Task)
                    {
                        IsSkipCutOffTimeValidationForDC = true;
                        // The recursive call raises IsBusy again and returns its own code, so a
                        // yes answer yields whatever the retried server call gives.
                        return await CancelBooking();
                    }
                    else
                    {
                        // Declining returns the coupon error code, which is non-zero.
                        IsbookingCancelled = result.ErrorCode;
                    }
                }
                else if (result != null && !string.IsNullOrWhiteSpace(result.ReferenceNumber) && result.WasBookingProcessed)
                {
                    // 0 tells the caller that the whole booking was cancelled.
                    IsbookingCancelled = 0;
                }
                else
                {
                    // A non-null failed answer passes the server's ErrorCode through unchanged.
                    IsbookingCancelled = result.ErrorCode;
                }
            }
            catch (Exception ex)
            {
                // A caught exception leaves the result at -1, which the callers show as an error.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            // IsBusy is lowered here on every path that does not return through the retry.
            IsBusy = false;
            return IsbookingCancelled;
        }

    }
}
