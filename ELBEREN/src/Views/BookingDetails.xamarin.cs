/*
 * Shows and changes the details of one booking on a page. Several methods work out "now" as
 * wall-clock time in a time zone, choosing the zone from the server's web-app version and shared
 * settings, and use it to decide whether the Add Services, Check In and Check Out buttons appear.
 * SetSearchCriteria fills the shared SearchCriteria from the booking and opens the services page.
 * BindingAddServicesData also writes SearchCriteria. Most state lives in the Shared.Instance
 * singleton and in _resourceDetailViewModel, whose ResourceItem must be loaded before these
 * methods run. FlipText switches the displayed times between the user's zone and the property's
 * zone.
 */
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Models.Scan;
using ELBEREN.Utilities;
using Microsoft.AppCenter.Crashes;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static ELBEREN.Utilities.MessageConstants;
using Version = System.Version;

namespace ELBEREN.Views
{
    public partial class BookingDetails : ContentPage
    {
        //bind details to addbooking
        public async void BindingAddServicesData(ResourceItem resourceDetails)
        {
            try
            {
                // now stays in UTC only when WebAppVersion is blank. Otherwise it becomes
                // wall-clock time in a chosen zone, so that it can be compared directly with
                // booking times held in that zone.
                var now = DateTime.UtcNow;
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    // System.Version compares each component as a number, so 9.2 sorts before
                    // 9.10, which a plain string compare would not do.
                    if (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100))
                    {
                        // For servers at or above the V9100 threshold, IsTimeZoneCheck chooses
                        // between the user's zone and this booking's TimeZoneGMT. Older servers
                        // always use the user's zone.
                        if (Shared.Instance.IsTimeZoneCheck)
                        {
                            //Get current time as per propety time zone
                            now = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                        }
                        else
                        {
                            //Get current time as per propety time zone
                            now = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, resourceDetails.TimeZoneGMT).Item1;
                        }
                    }
                    else
                    {
                        //Get current time as per propety time zone
                        now = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                    }
                }

                // Newer servers test ForcheckingPastEndDateTime and older ones test EndDateTime.
                // Because the test is <=, a booking that ends exactly at now already counts as
                // past.
                var isPastBooking = (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100)) ? _resourceDetailViewModel.ResourceItem.ForcheckingPastEndDateTime <= now : _resourceDetailViewModel.ResourceItem.EndDateTime <= now;
                var isServicesAvailable = true;
                // Clears the shared service list before the lookup below, so a value left over
                // from an earlier booking is not kept.
                Shared.Instance.AvailableServices = null;
                var StartDateTime = resourceDetails.StartDateTime;
                var EndDateTime = resourceDetails.EndDateTime;
                // SearchCriteria is created on first use. Date, times and capacity are written
                // here whether or not the AddOns branch below runs.
                if (Shared.Instance.SearchCriteria == null)
                {
                    Shared.Instance.SearchCriteria = new SearchCriteria();
                }
                Shared.Instance.SearchCriteria.BookingDate = StartDateTime.Date;
                Shared.Instance.SearchCriteria.StartTime = StartDateTime.TimeOfDay;
                Shared.Instance.SearchCriteria.EndTime = EndDateTime.TimeOfDay;
                Shared.Instance.SearchCriteria.Capacity = resourceDetails.Covers;
                // Only when the item has no AddOns list, this fills the rest of the criteria, sets
                // a bare Resource holding the booking date, and loads the BRE settings before the
                // service lookup.
                if (_resourceDetailViewModel.ResourceItem.AddOns == null)
                {
                    Resource _selectedResource = new Resource();
                    _selectedResource.BookingDate = resourceDetails.StartDateTime;
                    _resourceDetailViewModel.Resource = _selectedResource;
                    Shared.Instance.SearchCriteria.PropertyId = resourceDetails.PropertyId;
                    Shared.Instance.SearchCriteria.PropertyName = resourceDetails.PropertyName;
                    Shared.Instance.SearchCriteria.ResourceTypeId = resourceDetails.ResourceTypeId;
                    Shared.Instance.SearchCriteria.AreaId = resourceDetails.AreaId;
                    Shared.Instance.SearchCriteria.AreaName = resourceDetails.AreaName;
                    Shared.Instance.SearchCriteria.BookingDate = StartDateTime.Date;
                    Shared.Instance.SearchCriteria.StartTime = StartDateTime.TimeOfDay;
                    Shared.Instance.SearchCriteria.EndTime = EndDateTime.TimeOfDay;
                    Shared.Instance.SearchCriteria.Capacity = resourceDetails.Covers;
                    Shared.Instance.SearchCriteria.IsAddOn = false;
                    Shared.Instance.SearchCriteria.DynamicFilters = null;
                    Shared.Instance.SearchCriteria.IsAnyTimeBooking = true;
                    await _resourceDetailViewModel.GetBRESettings();
                }
                // ConfigureAwait(false) lets the code after this await resume off the UI thread,
                // which is why the button change below is sent to the main thread.
                isServicesAvailable = await _resourceDetailViewModel.GetServices(_resourceDetailViewModel.ResourceItem.ResourceId).ConfigureAwait(false);
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The button is shown only when all three conditions hold. This method never
                    // hides it, so it stays in whatever state it was already in.
                    if (!isPastBooking && (Currentversion >= Basicversion) && isServicesAvailable)
                    {
                        btnAddServices.IsVisible = true;
                        _resourceDetailViewModel.IsLoaderVisibleinDetail = false;
                    }
                });
            }
            catch (Exception ex)
            {
                // Errors are recorded in App Center and not shown to the user.
                Crashes.TrackError(ex);
            }
            finally
            {
                // Clears the loader on both success and failure. The queued main-thread callback
                // above may run after this line.
                _resourceDetailViewModel.IsLoaderVisibleinDetail = false;
            }
        }

        //CheckInCheckOutVisibilityFor Booking
        public void EnableDisableCheckInCheckOut()
        {
            try
            {
                // Sets how many minutes before the start check-in opens, from a global setting. If
                // the value is text that is not a number, Convert throws and the catch below
                // records it.
                int _enableCheckInEarlierByMinute = Convert.ToInt32(AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_DefaultCheckInTimeStart"));

                // Uses the same clock rules as BindingAddServicesData, except that newer servers
                // without IsTimeZoneCheck use SelectedPropertyTimeZoneId rather than the booking's
                // own zone.
                var now = DateTime.UtcNow;
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    if (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100))
                    {
                        if (Shared.Instance.IsTimeZoneCheck)
                        {
                            //Get current time as per propety time zone
                            now = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                        }
                        else
                        {
                            //Get current time as per propety time zone
                            now = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.SelectedPropertyTimeZoneId).Item1;
                        }
                    }
                    else
                    {
                        //Get current time as per propety time zone
                        now = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                    }
                }

                bool isPastBooking = (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100)) ? _resourceDetailViewModel.ResourceItem.ForcheckingPastEndDateTime <= now : _resourceDetailViewModel.ResourceItem.EndDateTime <= now;
                // True only if the signed-in user is listed in Attendees with BookingRole "Host".
                // A null list counts as not a host.
                bool isAttendee = _resourceDetailViewModel.ResourceItem.Attendees != null ? _resourceDetailViewModel.ResourceItem.Attendees.Any(a => a.BookingRole == "Host" && a.AppUserId == Shared.Instance.User.AppUserId) : false;
                bool isChecinCheckOutInTime;

                // This is the reference time that the check-in window is measured from. Newer
                // servers use ForcheckingPastStartDateTime and older ones use StartDateTime.
                var _timetoCheckIn = new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100) ? _resourceDetailViewModel.ResourceItem.ForcheckingPastStartDateTime : _resourceDetailViewModel.ResourceItem.StartDateTime;
                // For a start of 10:00 and a setting of 15, check-in opens at 09:45. There is no
                // upper bound other than the booking not yet being past.
                isChecinCheckOutInTime = !isPastBooking && _timetoCheckIn.AddMinutes(-(_enableCheckInEarlierByMinute)) <= now;

                if (isAttendee && !isPastBooking && _resourceDetailViewModel.ResourceItem.MeetingStatus != 3)//for hide cheeckin checkoutbuttn for abort bookings
                {
                    // The global switch decides whether matching buttons are shown or hidden. In
                    // both branches, status 2 also hides the cancel button.
                    if (Shared.Instance.IsEnableGlobalCheckInCheckOut)
                    {
                        if ((_resourceDetailViewModel.ResourceItem.MeetingStatus == 0 || _resourceDetailViewModel.ResourceItem.MeetingStatus == 1) && isChecinCheckOutInTime)
                        {
                            btnCheckIn.IsVisible = true;
                        }
                        else if (_resourceDetailViewModel.ResourceItem.MeetingStatus == 2)
                        {
                            btnCheckOut.IsVisible = true;
                            _resourceDetailViewModel.IsCancelBookingBtnVisible = false;
                        }
                    }
                    else
                    {
                        // With the global switch off, the same conditions hide the buttons.
                        // Outside those conditions, neither button's visibility is changed.
                        if ((_resourceDetailViewModel.ResourceItem.MeetingStatus == 0 || _resourceDetailViewModel.ResourceItem.MeetingStatus == 1) && isChecinCheckOutInTime)
                        {
                            btnCheckIn.IsVisible = false;
                        }
                        else if (_resourceDetailViewModel.ResourceItem.MeetingStatus == 2)
                        {
                            btnCheckOut.IsVisible = false;
                            _resourceDetailViewModel.IsCancelBookingBtnVisible = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        //CheckInCheckOutVisibilityFor Space
        public void EnableDisableCheckInCheckOutByResource()
        {
            try
            {
                // Nothing changes when the view model or its item is null.
                if (_resourceDetailViewModel != null && _resourceDetailViewModel.ResourceItem != null)
                {
                    // Unlike the global version, both edges of the check-in window come from the
                    // resource itself.
                    int _enableCheckInEarlierByMinute = _resourceDetailViewModel.ResourceItem.DefaultCheckInTimeStart;
                    int _enableCheckInLaterByMinute = _resourceDetailViewModel.ResourceItem.DefaultCheckInTimeEnd;

                    var now = DateTime.UtcNow;
                    if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                    {
                        if (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100))
                        {
                            if (Shared.Instance.IsTimeZoneCheck)
                            {
                                //Get current time as per propety time zone
                                now = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                            }
                            else
                            {
                                //Get current time as per propety time zone
                                now = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.SelectedPropertyTimeZoneId).Item1;
                            }
                        }
                        else
                        {
                            //Get current time as per propety time zone
                            now = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                        }
                    }

                    bool isPastBooking = (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100)) ? _resourceDetailViewModel.ResourceItem.ForcheckingPastEndDateTime <= now : _resourceDetailViewModel.ResourceItem.EndDateTime <= now;
                    bool isAttendee = _resourceDetailViewModel.ResourceItem.Attendees != null ? _resourceDetailViewModel.ResourceItem.Attendees.Any(a => a.BookingRole == "Host" && a.AppUserId == Shared.Instance.User.AppUserId) : false;
                    bool isChecinCheckOutInTime;

                    var _timetoCheckIn = new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100) ? _resourceDetailViewModel.ResourceItem.ForcheckingPastStartDateTime : _resourceDetailViewModel.ResourceItem.StartDateTime;
                    // For a start of 10:00, an earlier-by value of 15 and a later-by value of 10,
                    // check-in shows only while 09:45 <= now < 10:10. At 10:10 it is no longer
                    // offered.
                    isChecinCheckOutInTime = !isPastBooking && _timetoCheckIn.AddMinutes(-(_enableCheckInEarlierByMinute)) <= now && _timetoCheckIn.AddMinutes(_enableCheckInLaterByMinute) > now;

                    if (isAttendee && !isPastBooking && _resourceDetailViewModel.ResourceItem.MeetingStatus != 3)//for hide cheeckin checkoutbuttn for abort bookings
                    {
                        // The resource's own EnableCheckInCheckOut flag takes the place of the
                        // global switch used by EnableDisableCheckInCheckOut.
                        if (_resourceDetailViewModel.ResourceItem != null && _resourceDetailViewModel.ResourceItem.EnableCheckInCheckOut)
                        {
                            if ((_resourceDetailViewModel.ResourceItem.MeetingStatus == 0 || _resourceDetailViewModel.ResourceItem.MeetingStatus == 1) && isChecinCheckOutInTime)
                            {
                                btnCheckIn.IsVisible = true;
                            }
                            else if (_resourceDetailViewModel.ResourceItem.MeetingStatus == 2)
                            {
                                btnCheckOut.IsVisible = true;
                                _resourceDetailViewModel.IsCancelBookingBtnVisible = false;
                            }
                        }
                        else
                        {
                            if ((_resourceDetailViewModel.ResourceItem.MeetingStatus == 0 || _resourceDetailViewModel.ResourceItem.MeetingStatus == 1) && isChecinCheckOutInTime)
                            {
                                btnCheckIn.IsVisible = false;
                            }
                            else if (_resourceDetailViewModel.ResourceItem.MeetingStatus == 2)
                            {
                                btnCheckOut.IsVisible = false;
                                _resourceDetailViewModel.IsCancelBookingBtnVisible = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Maps a check-in or check-out error code to one alert message. GenericError and any code
        /// not listed share API_Internal_Error. The method is async void, so callers cannot await
        /// it, and its own exceptions are caught.
        /// </summary>
        public async void CheckInCheckOutResponseErrorCodes(CheckInCheckOutResponse result)
        {
            try
            {
                switch (result.ErrorCode)
                {
                    case CheckInCheckOutResponseTypeEnum.GenericError:
                        await this.DisplayAlert(Error_Heading, API_Internal_Error, Alert_Ok);
                        break;
                    case CheckInCheckOutResponseTypeEnum.BookingItemNotFound:
                        await this.DisplayAlert(Error_Heading, BookingItemNotFound, Alert_Ok);
                        break;
                    case CheckInCheckOutResponseTypeEnum.AppUserNotFound:
                        await this.DisplayAlert(Error_Heading, AppUserNotFound, Alert_Ok);
                        break;
                    case CheckInCheckOutResponseTypeEnum.DependentBooking:
                        await this.DisplayAlert(Error_Heading, DependentBooking, Alert_Ok);
                        break;
                    case CheckInCheckOutResponseTypeEnum.AddOnBookingItem:
                        await this.DisplayAlert(Error_Heading, AddOnBookingItem, Alert_Ok);
                        break;
                    case CheckInCheckOutResponseTypeEnum.FutureBooking:
                        await this.DisplayAlert(Error_Heading, FutureBooking, Alert_Ok);
                        break;
                    case CheckInCheckOutResponseTypeEnum.BookingLocked:
                        await this.DisplayAlert(Error_Heading, BookingLocked, Alert_Ok);
                        break;
                    case CheckInCheckOutResponseTypeEnum.CanNotCheckOutBookingBeforeCheckIn:
                        await this.DisplayAlert(Error_Heading, CanNotCheckOutBookingBeforeCheckIn, Alert_Ok);
                        break;
                    case CheckInCheckOutResponseTypeEnum.BookingAlreadyCheckedIn:
                        await this.DisplayAlert(Error_Heading, BookingAlreadyCheckedIn, Alert_Ok);
                        break;
                    case CheckInCheckOutResponseTypeEnum.BookingAlreadyCheckedOut:
                        await this.DisplayAlert(Error_Heading, BookingAlreadyCheckedOut, Alert_Ok);
                        break;
                    case CheckInCheckOutResponseTypeEnum.BookingAlreadyNoShow:
                        await this.DisplayAlert(Error_Heading, BookingAlreadyNoShow, Alert_Ok);
                        break;
                    case CheckInCheckOutResponseTypeEnum.NoShowStatusNotConfigured:
                        await this.DisplayAlert(Error_Heading, NoShowStatusNotConfigured, Alert_Ok);
                        break;
                    default:
                        await this.DisplayAlert(Error_Heading, API_Internal_Error, Alert_Ok);
                        break;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async Task SetSearchCriteria(ResourceItem resourceDetails)
        {
            Resource _selectedResource;
            try
            {
                //For Hide My Bookings To BookServices In Services Page
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    // Servers at or above the V8200 threshold get false and older ones get true.
                    // If WebAppVersion is blank, the previous value is left in place.
                    if (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V8200))
                    {
                        Shared.Instance.IsMyBookingsToServices = false;
                    }
                    else
                    {
                        Shared.Instance.IsMyBookingsToServices = true;
                    }
                }

                var StartDateTime = resourceDetails.StartDateTime;
                var EndDateTime = resourceDetails.EndDateTime;
                // Unlike BindingAddServicesData, every criteria field set here is always
                // overwritten, including clearing DynamicFilters and IsAddOn.
                if (Shared.Instance.SearchCriteria == null)
                {
                    Shared.Instance.SearchCriteria = new SearchCriteria();
                }
                Shared.Instance.SearchCriteria.PropertyId = resourceDetails.PropertyId;
                Shared.Instance.SearchCriteria.PropertyName = resourceDetails.PropertyName;
                Shared.Instance.SearchCriteria.ResourceTypeId = resourceDetails.ResourceTypeId;
                Shared.Instance.SearchCriteria.AreaId = resourceDetails.AreaId;
                Shared.Instance.SearchCriteria.AreaName = resourceDetails.AreaName;
                Shared.Instance.SearchCriteria.BookingDate = StartDateTime.Date;
                Shared.Instance.SearchCriteria.StartTime = StartDateTime.TimeOfDay;
                Shared.Instance.SearchCriteria.EndTime = EndDateTime.TimeOfDay;
                Shared.Instance.SearchCriteria.Capacity = resourceDetails.Covers;
                Shared.Instance.SearchCriteria.IsAddOn = false;
                Shared.Instance.SearchCriteria.DynamicFilters = null;
                Shared.Instance.SearchCriteria.IsAnyTimeBooking = true;
                _resourceDetailViewModel.BookingTitle = resourceDetails.BookingTitle;
                // The Resource is built from the criteria written just above, so its date and
                // times match them. StartTimeUpdated and EndTimeUpdated come from GetTime applied
                // to that date and each time of day.
                _selectedResource = new Resource();
                _selectedResource.StartTime = Shared.Instance.SearchCriteria.StartTime;
                _selectedResource.EndTime = Shared.Instance.SearchCriteria.EndTime;
                _selectedResource.ResourceTypeLabel = Shared.Instance.ResourceLabel;
                _selectedResource.BookingDate = Shared.Instance.SearchCriteria.BookingDate;
                _selectedResource.StartTimeUpdated = _resourceDetailViewModel.GetTime(_selectedResource.BookingDate, _selectedResource.StartTime);
                _selectedResource.EndTimeUpdated = _resourceDetailViewModel.GetTime(_selectedResource.BookingDate, _selectedResource.EndTime);
                _selectedResource.ResourceId = resourceDetails.ResourceId;
                _selectedResource.ResourceName = resourceDetails.ResourceName;
                _selectedResource.AreaId = resourceDetails.AreaId;
                _selectedResource.PropertyId = resourceDetails.PropertyId;
                _selectedResource.PropertyName = resourceDetails.PropertyName;
                // Floor is filled from AreaName. MaxCapacity takes the resource's Capacity, while
                // the criteria capacity came from Covers.
                _selectedResource.Floor = resourceDetails.AreaName;
                _selectedResource.MaxCapacity = resourceDetails.Capacity;
                // BRE settings are loaded before the space-type lookup, and both are awaited
                // before any shared desk flags change.
                await _resourceDetailViewModel.GetBRESettings();
                var spaceTypeId = await _resourceDetailViewModel.GetSpaceTypeId(resourceDetails.PropertyId, resourceDetails.ResourceTypeId);
                // Only an exact match with the first fixed id sets desk mode. Any other result,
                // including null or empty, stores the second fixed id with IsDesk false and the
                // ROOM label.
                if (!string.IsNullOrEmpty(spaceTypeId) && spaceTypeId == "5315f213-e37f-4951-9ea1-746562dd0251")
                {
                    Shared.Instance.SpaceTypeId = "5315f213-e37f-4951-9ea1-746562dd0251";
                    Shared.Instance.IsDesk = true;
                    Shared.Instance.ResourceLabel = GeneralConstants.DESK;
                }
                else
                {
                    Shared.Instance.SpaceTypeId = "d1fcf59a-64ba-4082-912b-b409763b5f25";
                    Shared.Instance.IsDesk = false;
                    Shared.Instance.ResourceLabel = GeneralConstants.ROOM;
                }
                // Navigation is queued on the main thread with both the prepared Resource and the
                // original item. IsBusy is cleared right after the push is queued, not after the
                // page has opened.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushAsync(new ResourceService(_selectedResource, resourceDetails));
                });
                _resourceDetailViewModel.IsBusy = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// An async void wrapper. FlipText catches its own errors, so none escape from here.
        /// </summary>
        async void Blink()
        {
            await FlipText();
        }

        private async Task FlipText()
        {
            try
            {
                // The first half-turn leaves the frame edge-on. Snapping it to -90 lets the second
                // half-turn come in from the other side, and the content is swapped while nothing
                // is visible.
                await flipFrame.RotateYTo(90, 250, Easing.SinIn);
                flipFrame.RotationY = -90;

                // The label's text doubles as the flip state: MyTimeText means the front face,
                // showing the user's own times, is currently up.
                if (timeText.Text == GeneralConstants.MyTimeText)
                {
                    frontFrame.IsVisible = false;
                    backFrame.IsVisible = true;
                    timeText.Text = GeneralConstants.SelectedPropertyTimeText;

                    DateTime startDateTime = new DateTime();
                    DateTime endDateTime = new DateTime();

                    // Removes the setup padding, so a StartWithSetUpTime of 09:30 with a SetupTime
                    // of 30 gives 10:00. The end subtracts BreakdownTime in the same way.
                    var startSetUp = _resourceDetailViewModel.ResourceItem.StartWithSetUpTime.AddMinutes(_resourceDetailViewModel.ResourceItem.SetupTime);
                    // Marking the value Unspecified lets it be treated as wall-clock time in the
                    // user's zone when it is converted to UTC.
                    var newStart = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(startSetUp, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);

                    var endBreakDown = _resourceDetailViewModel.ResourceItem.FinishWithBreakDownTime.AddMinutes(-_resourceDetailViewModel.ResourceItem.BreakdownTime);
                    var newEnd = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(endBreakDown, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);

                    // Without a property zone on the item, the back face converts back into the
                    // user's zone and so shows the same times as the front.
                    if (_resourceDetailViewModel.ResourceItem.TimeZoneGMT == null)
                    {
                        startDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(newStart, Shared.Instance.UserSpecificTimeZone).Item1;
                        endDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(newEnd, Shared.Instance.UserSpecificTimeZone).Item1;
                    }
                    else
                    {
                        startDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(newStart, _resourceDetailViewModel.ResourceItem.TimeZoneGMT).Item1;
                        endDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(newEnd, _resourceDetailViewModel.ResourceItem.TimeZoneGMT).Item1;
                    }

                    // The 12-hour format gives "02:05 PM" and the 24-hour format gives "14:05".
                    startTimeProperty.Text = !Shared.Instance.Is24HourFormat ? startDateTime.ToString("hh:mm tt") ?? "" : startDateTime.ToString("HH:mm") ?? "";
                    endTimeProperty.Text = !Shared.Instance.Is24HourFormat ? endDateTime.ToString("hh:mm tt") ?? "" : endDateTime.ToString("HH:mm") ?? "";

                    // The long date follows the converted start. For example, 23:30 in the user's
                    // zone becomes the next day in a zone two hours ahead.
                    _resourceDetailViewModel.BookingDateLongFormat = _resourceDetailViewModel.GetLongFormatDate(startDateTime);
                }
                else
                {
                    // Flipping back restores the front face and recomputes the date from the
                    // item's own start without setup, undoing the converted date.
                    frontFrame.IsVisible = true;
                    backFrame.IsVisible = false;
                    _resourceDetailViewModel.BookingDateLongFormat = _resourceDetailViewModel.GetLongFormatDate(_resourceDetailViewModel.ResourceItem.StartWithSetUpTime.AddMinutes(_resourceDetailViewModel.ResourceItem.SetupTime));
                    timeText.Text = GeneralConstants.MyTimeText;
                }
                // The second half-turn from -90 to 0 brings the new face into view.
                await flipFrame.RotateYTo(0, 250, Easing.SinOut);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Starts the flip without awaiting it. FlipText handles its own exceptions, so discarding
        /// the task loses no errors.
        /// </summary>
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            _ = FlipText();
        }
    }
}
