/*
 * Handles a tap on an available resource: it filters out rapid repeat taps, checks the booking
 * request against the shared booking rules, and routes the resource to a booking page or an
 * immediate desk booking. SelectedResourceItem runs the checks in a fixed order, stops at the
 * first failure with an alert, and calls ValidBooking only when every check passes. ValidBooking
 * resets the booking state held in Shared.Instance and picks the next step from the web app
 * version, the desk flag and the Mobile_IsTitleDisplayed setting. DeskBooking fills the shared
 * ResourceDetailViewModel and hands off to SubmitBooking, which books the resource and, on
 * success, replaces the main page with a confirmation.
 */
using FFImageLoading;
using FFImageLoading.Cache;
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Version = System.Version;

namespace ELBEREN.Views
{
    public partial class AvailableResource : ContentPage
    {
        /////<summary>
        /////Called once the availale room has been selected
        /////</summary>
        /////<param name="selectedResource"> Selected resource</param>
        public async Task SelectedResourceItem(Resource selectedResource)
        {
            // Refreshes the user's local time from UTC and the user's time zone, keeping the first
            // item of the returned tuple. It is stored in Shared.Instance so the current-day and
            // future-day checks below compare against the same moment.
            Shared.Instance.UserSpecificDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
            var now = Shared.Instance.UserSpecificDateTime;
            // Ignores a tap that comes within minTapInterval of the previous one. A rejected tap
            // also moves the timestamp, so a steady stream of taps closer together than
            // minTapInterval keeps being ignored.
            if (now - lastTapTimestamp < minTapInterval)
            {
                lastTapTimestamp = now; return;
            }
            try
            {
                if (selectedResource != null)
                {
                    // Clears the list's selection before any rule is checked, so the row is
                    // unselected even when a check below rejects the tap.
                    AvailableRoomView.SelectedItem = null;
                    // The allowed window is the current-day window when CurrentDayBookingOnly is
                    // set, and the business-hours window otherwise.
                    var StartTime = Shared.Instance.BRESetting.CurrentDayBookingOnly ? Shared.Instance.BRESetting.CurrentDayStartTime : Shared.Instance.BRESetting.BusinessStartTime;
                    var EndTime = Shared.Instance.BRESetting.CurrentDayBookingOnly ? Shared.Instance.BRESetting.CurrentDayEndTime : Shared.Instance.BRESetting.BusinessEndTime;
                    // Noon (12:00), the AM/PM split point for the 12-hour display strings.
                    TimeSpan noon = new TimeSpan(12, 0, 0);
                    var localBusinessStartTime = StartTime.ToString(@"hh\:mm");
                    var localBusinessEndTime = EndTime.ToString(@"hh\:mm");
                    // Builds 12-hour display text. For example, 13:30 is at or after noon and its
                    // hour is not 12, so it becomes 13:30 minus 12:00, giving "01:30 PM". 12:15 is
                    // not shifted and reads "12:15 PM", and 09:00 reads "09:00 AM".
                    var localBusinessStartTimeAMOrPM = StartTime < noon ? MessageConstants.AM : MessageConstants.PM;
                    if (StartTime >= noon && StartTime.Hours != 12)
                    {
                        var tempStart = StartTime - noon;
                        localBusinessStartTime = tempStart.ToString(@"hh\:mm");
                    }
                    var localBusinessEndTimeAMOrPM = EndTime < noon ? MessageConstants.AM : MessageConstants.PM;
                    if (EndTime >= noon && EndTime.Hours != 12)
                    {
                        var tempEnd = EndTime - noon;
                        localBusinessEndTime = tempEnd.ToString(@"hh\:mm");
                    }
                    ////Local Time Changes
                    localBusinessStartTime = localBusinessStartTime + ' ' + localBusinessStartTimeAMOrPM;
                    localBusinessEndTime = localBusinessEndTime + ' ' + localBusinessEndTimeAMOrPM;
                    // Handles a window that wraps past midnight, such as 22:00 to 06:00. A search
                    // starting at or after the window start is checked against 22:00 to 24:00. Otherwise
                    // it is checked against 00:00 to 06:00. This adjustment runs after the display
                    // strings are built, so messages still show the configured times.
                    if (EndTime < StartTime)
                    {
                        if (Shared.Instance.SearchCriteria.StartTime >= StartTime)
                        {
                            EndTime = TimeSpan.FromHours(24);
                        }
                        else
                        {
                            StartTime = TimeSpan.FromHours(0);
                        }
                    }
                    // A per-resource flag. The two current-day checks below apply only when it is
                    // true.
                    bool allowsCurrentDayOnly = selectedResource.AllowCurDayBkngsOnly;
                    // Weekend and holiday blocking both depend on
                    // RestrictBookingOnWeekEndsHoliday. These two alerts go through the
                    // application's main page, not this page.
                    if (Shared.Instance.BRESetting.RestrictBookingOnWeekEndsHoliday && Shared.Instance.BRESetting.WeekEnds != null)
                    {
                        if (Shared.Instance.BRESetting.WeekEnds.Any(w => w == Shared.Instance.SearchCriteria.BookingDate.DayOfWeek))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Search_LocationWeekend, MessageConstants.Alert_Ok);
                            return;
                        }
                    }
                    if (Shared.Instance.BRESetting.RestrictBookingOnWeekEndsHoliday && Shared.Instance.HolidayList != null)
                    {
                        // Only active holidays count, and both FromDate and ToDate are inclusive,
                        // so a booking date equal to either end is blocked.
                        if (Shared.Instance.HolidayList.Any(h => h.IsActive && Shared.Instance.SearchCriteria.BookingDate >= h.FromDate && Shared.Instance.SearchCriteria.BookingDate <= h.ToDate))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Search_LocationHoliday, MessageConstants.Alert_Ok);
                            return;
                        }
                    }
                    // Rejects a non-today date when current-day-only booking is on, the resource
                    // honours it, and the user has no override.
                    if (!Shared.Instance.User.CanOverrideCurrentDay && Shared.Instance.BRESetting.CurrentDayBookingOnly && Shared.Instance.SearchCriteria.BookingDate != Shared.Instance.UserSpecificDateTime.Date && allowsCurrentDayOnly)
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Available_CurrentDayBookingOnly, MessageConstants.Alert_Ok);
                        return;
                    }
                    // For today's date, the search times must lie inside the window after the
                    // midnight adjustment. For example, with a window of 08:00 to 18:00, a search
                    // from 17:00 to 19:00 fails because 19:00 > 18:00, and the alert shows "08:00
                    // AM" and "06:00 PM".
                    if ((Shared.Instance.SearchCriteria.BookingDate == Shared.Instance.UserSpecificDateTime.Date && Shared.Instance.BRESetting.CurrentDayBookingOnly && (Shared.Instance.SearchCriteria.StartTime < StartTime || Shared.Instance.SearchCriteria.EndTime > EndTime)) && allowsCurrentDayOnly && !Shared.Instance.User.CanOverrideCurrentDay)
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, string.Format(MessageConstants.CurrentDayBookingsAllowed, localBusinessStartTime, localBusinessEndTime), MessageConstants.Alert_Ok);
                        return;
                    }
                    // Applies only when the restriction is on, the day count is positive and the
                    // user cannot override. With FutureBookingDays = 7, a date 7 or more days
                    // after today is rejected and a date 6 days ahead passes.
                    if (!Shared.Instance.User.CanOverrideFutureBooking && Shared.Instance.BRESetting.FutureBookingRestriction && Shared.Instance.BRESetting.FutureBookingDays > 0)
                    {
                        if (Shared.Instance.UserSpecificDateTime.Date.AddDays(Shared.Instance.BRESetting.FutureBookingDays) <= Shared.Instance.SearchCriteria.BookingDate)
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, string.Format(MessageConstants.Available_FutureBooking_Limit, Shared.Instance.BRESetting.FutureBookingDays), MessageConstants.Alert_Ok);
                            return;
                        }
                    }
                    // Compares against the same possibly adjusted StartTime and EndTime. When
                    // CurrentDayBookingOnly is set, these hold the current-day window, but the
                    // alert text always shows the raw BusinessStartTime and BusinessEndTime
                    // values.
                    if (Shared.Instance.BRESetting.RestrictBookingHrs)
                    {
                        if (Shared.Instance.SearchCriteria.StartTime < StartTime || Shared.Instance.SearchCriteria.EndTime > EndTime)
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, string.Format(MessageConstants.Available_Time_Limit, Shared.Instance.BRESetting.BusinessStartTime, Shared.Instance.BRESetting.BusinessEndTime), MessageConstants.Alert_Ok);
                            return;
                        }
                    }
                    //Time Frame Conditional Changes
                    bool isRestriction = Shared.Instance.IsTimeframeRestrictionActive;
                    // The server is asked only when the shared flag is on. A true result means the
                    // resource is blocked for this timeframe.
                    if (isRestriction)
                    {
                        isRestriction = await ViewModel.ValidateTimeFrameRestriction(selectedResource.ResourceId);
                    }
                    if (isRestriction)
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.ValidateTimeFrameRestriction, MessageConstants.Alert_Ok);
                    }
                    else if (!string.IsNullOrEmpty(selectedResource.ExchangeMailId))
                    {
                        //Exchange Resource Changes
                        var customize_FreeBusy_For_ExchangeResource = await ViewModel.CheckFreeBusyForExchangeResource(selectedResource.ExchangeMailId, selectedResource.ExchangeConfigurationName);
                        // A null freeBusyInfo after the lookup is treated as a misconfigured
                        // mailbox. Otherwise a true result from the lookup blocks the booking with
                        // the exchange validation message.
                        if (ViewModel.freeBusyInfo == null)
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, string.Format(MessageConstants.ExchangeResourceNotConfiguredProperly, selectedResource.ExchangeMailId), MessageConstants.Alert_Ok);
                        }
                        else if (customize_FreeBusy_For_ExchangeResource)
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.ValidateExchangeResource, MessageConstants.Alert_Ok);
                        }
                        else
                        {
                            // ValidBooking is not awaited here. This method's finally therefore
                            // runs without waiting for navigation, and ValidBooking handles its
                            // own exceptions.
                            ValidBooking(selectedResource);
                        }
                    }
                    else if (Shared.Instance.IsTenantDCFunctionalityEnabled)
                    {
                        // Result 0 allows booking. Codes 1 to 6 each map to one coupon or
                        // agreement message, and any other value shows nothing and does not book.
                        int result = await ViewModel.GetDigitalCouponValidations(selectedResource.ResourceId);
                        if (result == 0)
                        {
                            ValidBooking(selectedResource);
                        }
                        else
                        {
                            if (result == 1)
                            {
                                await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.DigitalCouponLimitForTransactionExceeded, MessageConstants.Alert_Ok);
                            }
                            else if (result == 2)
                            {
                                await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.InsufficientDigitalCouponsForSimpleBooking, MessageConstants.Alert_Ok);
                            }
                            else if (result == 3)
                            {
                                await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.NoAgreementForCurrentMonthForSimpleBooking, MessageConstants.Alert_Ok);
                            }
                            else if (result == 4)
                            {
                                await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.LimitedBookingCreditsAvailable, MessageConstants.Alert_Ok);
                            }
                            else if (result == 5)
                            {
                                await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.InsufficientDigitalCouponsForRecurrenceBooking, MessageConstants.Alert_Ok);
                            }
                            else if (result == 6)
                            {
                                await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.NoAgreementForCurrentMonthForRecurrenceBooking, MessageConstants.Alert_Ok);
                            }
                        }
                    }
                    else
                    {
                        // Resources with no timeframe restriction, no exchange mailbox and no
                        // coupon feature go straight on to ValidBooking.
                        ValidBooking(selectedResource);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only reported to App Center. The user sees no message.
                Crashes.TrackError(ex);
            }
            finally
            {
                // Runs on every exit after the tap check, including each early return after an
                // alert, so a tap that fails a check still counts as the last tap.
                lastTapTimestamp = now;
            }
        }

        /// <summary>
        /// Routes a resource that passed every check. Nothing happens when WebAppVersion is null or
        /// blank. Any exception, including a version string that System.Version cannot parse, is
        /// caught and tracked at the end.
        /// </summary>
        public async Task ValidBooking(Resource selectedResource)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    var compareCurrentWebVersion = new Version(Shared.Instance.WebAppVersion);
                    // Servers at or above the AppVersion_V8200 constant take this branch. It sets
                    // AvailableResourceSelected up front, clears the image cache, and checks
                    // chargeback before a direct desk booking.
                    var compareVersionCertain = new Version(GeneralConstants.AppVersion_V8200);
                    if (compareCurrentWebVersion >= compareVersionCertain)
                    {
                        // The role resource group is loaded before the shared booking state is
                        // reset and before any page is opened.
                        await ViewModel.LoadRoleResourceGroup(selectedResource.ResourceId);
                        // Clears IDs and selections left from an earlier booking, so the pages
                        // opened next start with no booking, add-ons, services or attendees.
                        Shared.Instance.BookingId = null;
                        Shared.Instance.BookingItemId = null;
                        Shared.Instance.BookingItemBusyId = null;
                        Shared.Instance.AvailableResourceSelected = true;
                        Shared.Instance.Addons = null;
                        Shared.Instance.AvailableServices = null;
                        Shared.Instance.SelectedAttendeesList = null;

                        // The cache clear is posted to the main thread and not awaited. Its own
                        // try/catch is needed because an exception inside this lambda would not
                        // reach the outer catch.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                await ImageService.Instance.InvalidateCacheAsync(CacheType.All);
                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(ex);
                            }
                        });
                        // The setting decides the route. "false" leads to a direct desk booking,
                        // "true" leads to the booking page after auto add-ons, and an empty value,
                        // a custom service or a non-desk resource leads to ResourceDetails.
                        var IsTitleDisplayed = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, selectedResource.PropertyId, "Mobile_IsTitleDisplayed", false);
                        var IsCustomService = await ViewModel.GetServices(selectedResource.ResourceId);
                        // Convert.ToBoolean throws on text other than "true" or "false"
                        // (case-insensitive), which ends in the outer catch.
                        if (Shared.Instance.IsDesk && !string.IsNullOrEmpty(IsTitleDisplayed) && !Convert.ToBoolean(IsTitleDisplayed) && !IsCustomService)
                        {
                            // Copies the search criteria onto the resource, because DeskBooking
                            // and the booking pages read the times and date from the resource
                            // itself.
                            selectedResource.StartTime = Shared.Instance.SearchCriteria.StartTime;
                            selectedResource.EndTime = Shared.Instance.SearchCriteria.EndTime;
                            selectedResource.ResourceTypeLabel = Shared.Instance.ResourceLabel;
                            selectedResource.BookingDate = Shared.Instance.SearchCriteria.BookingDate;
                            selectedResource.StartTimeUpdated = Shared.Instance.SearchCriteria.StartTimeUpdated;
                            selectedResource.EndTimeUpdated = Shared.Instance.SearchCriteria.EndTimeUpdated;
                            if (Shared.Instance.IsAllowBookingEnabled)
                            {
                                // With chargeback enabled, the user goes through the booking page
                                // instead of the one-step desk booking.
                                if (await ViewModel.CheckChargeBackEnabled())
                                {
                                    await Navigation.PushAsync(new ResourceBooking(selectedResource));
                                }
                                else
                                {
                                    await DeskBooking(selectedResource);
                                }
                            }
                            else
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, GeneralConstants.RESOURCENOTALLOWEDWARNING, MessageConstants.Alert_Ok);
                            }
                        }
                        else if (Shared.Instance.IsDesk && !string.IsNullOrEmpty(IsTitleDisplayed) && Convert.ToBoolean(IsTitleDisplayed) && !IsCustomService)
                        {
                            selectedResource.StartTime = Shared.Instance.SearchCriteria.StartTime;
                            selectedResource.EndTime = Shared.Instance.SearchCriteria.EndTime;
                            selectedResource.ResourceTypeLabel = Shared.Instance.ResourceLabel;
                            selectedResource.BookingDate = Shared.Instance.SearchCriteria.BookingDate;
                            selectedResource.StartTimeUpdated = Shared.Instance.SearchCriteria.StartTimeUpdated;
                            selectedResource.EndTimeUpdated = Shared.Instance.SearchCriteria.EndTimeUpdated;

                            // Fills the shared ResourceDetailViewModel and its auto add-ons before
                            // ResourceBooking is pushed.
                            ResourceDetailViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();
                            ResourceDetailViewModel.Resource = selectedResource;
                            await ResourceDetailViewModel.CheckAndGetResourceAutoAddons(selectedResource.ResourceId);
                            Shared.Instance.AvailableResourceSelected = true;

                            if (Shared.Instance.IsAllowBookingEnabled)
                            {
                                await Navigation.PushAsync(new ResourceBooking(selectedResource));
                            }
                            else
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, GeneralConstants.RESOURCENOTALLOWEDWARNING, MessageConstants.Alert_Ok);
                            }
                        }
                        else
                        {
                            // Covers non-desk resources, resources with custom services, and an
                            // empty title setting, all of which open ResourceDetails.
                            if (Shared.Instance.IsAllowBookingEnabled)
                            {
                                await Navigation.PushAsync(new ResourceDetails(selectedResource));
                            }
                            else
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, GeneralConstants.RESOURCENOTALLOWEDWARNING, MessageConstants.Alert_Ok);
                            }
                        }
                    }
                    else
                    {
                        // Servers below that version skip the image cache clear and the chargeback
                        // check, and set AvailableResourceSelected only inside the branches below.
                        await ViewModel.LoadRoleResourceGroup(selectedResource.ResourceId);
                        Shared.Instance.BookingId = null;
                        Shared.Instance.BookingItemId = null;
                        Shared.Instance.BookingItemBusyId = null;
                        Shared.Instance.Addons = null;
                        Shared.Instance.AvailableServices = null;
                        Shared.Instance.SelectedAttendeesList = null;

                        var IsTitleDisplayed = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, selectedResource.PropertyId, "Mobile_IsTitleDisplayed", false);
                        var IsCustomService = await ViewModel.GetServices(selectedResource.ResourceId);
                        if (Shared.Instance.IsDesk && !string.IsNullOrEmpty(IsTitleDisplayed) && !Convert.ToBoolean(IsTitleDisplayed) && !IsCustomService)
                        {
                            selectedResource.StartTime = Shared.Instance.SearchCriteria.StartTime;
                            selectedResource.EndTime = Shared.Instance.SearchCriteria.EndTime;
                            selectedResource.ResourceTypeLabel = Shared.Instance.ResourceLabel;
                            selectedResource.BookingDate = Shared.Instance.SearchCriteria.BookingDate;
                            selectedResource.StartTimeUpdated = Shared.Instance.SearchCriteria.StartTimeUpdated;
                            selectedResource.EndTimeUpdated = Shared.Instance.SearchCriteria.EndTimeUpdated;
                            if (Shared.Instance.IsAllowBookingEnabled)
                            {
                                // On this path, desk booking happens immediately whenever booking
                                // is allowed, with no chargeback check.
                                await DeskBooking(selectedResource);
                            }
                            else
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, GeneralConstants.RESOURCENOTALLOWEDWARNING, MessageConstants.Alert_Ok);
                            }
                        }
                        else if (Shared.Instance.IsDesk && !string.IsNullOrEmpty(IsTitleDisplayed) && Convert.ToBoolean(IsTitleDisplayed) && !IsCustomService)
                        {
                            selectedResource.StartTime = Shared.Instance.SearchCriteria.StartTime;
                            selectedResource.EndTime = Shared.Instance.SearchCriteria.EndTime;
                            selectedResource.ResourceTypeLabel = Shared.Instance.ResourceLabel;
                            selectedResource.BookingDate = Shared.Instance.SearchCriteria.BookingDate;
                            selectedResource.StartTimeUpdated = Shared.Instance.SearchCriteria.StartTimeUpdated;
                            selectedResource.EndTimeUpdated = Shared.Instance.SearchCriteria.EndTimeUpdated;

                            ResourceDetailViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();
                            ResourceDetailViewModel.Resource = selectedResource;
                            await ResourceDetailViewModel.CheckAndGetResourceAutoAddons(selectedResource.ResourceId);
                            Shared.Instance.AvailableResourceSelected = true;

                            if (Shared.Instance.IsAllowBookingEnabled)
                            {
                                await Navigation.PushAsync(new ResourceBooking(selectedResource));
                            }
                            else
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, GeneralConstants.RESOURCENOTALLOWEDWARNING, MessageConstants.Alert_Ok);
                            }
                        }
                        else
                        {
                            // Unlike the newer branch, an empty title setting here leads to the
                            // booking page after auto add-ons, not to ResourceDetails.
                            Shared.Instance.AvailableResourceSelected = true;

                            if (Shared.Instance.IsAllowBookingEnabled)
                            {
                                // IsTitleDisplayed is empty here only when the setting is missing.
                                // A non-empty value reaches this else because of a custom service
                                // or a non-desk resource, and opens ResourceDetails.
                                if (string.IsNullOrEmpty(IsTitleDisplayed))
                                {
                                    selectedResource.StartTime = Shared.Instance.SearchCriteria.StartTime;
                                    selectedResource.EndTime = Shared.Instance.SearchCriteria.EndTime;
                                    selectedResource.ResourceTypeLabel = Shared.Instance.ResourceLabel;
                                    selectedResource.BookingDate = Shared.Instance.SearchCriteria.BookingDate;
                                    selectedResource.StartTimeUpdated = Shared.Instance.SearchCriteria.StartTimeUpdated;
                                    selectedResource.EndTimeUpdated = Shared.Instance.SearchCriteria.EndTimeUpdated;

                                    ResourceDetailViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();
                                    ResourceDetailViewModel.Resource = selectedResource;
                                    await ResourceDetailViewModel.CheckAndGetResourceAutoAddons(selectedResource.ResourceId);
                                    Shared.Instance.AvailableResourceSelected = true;

                                    await Navigation.PushAsync(new ResourceBooking(selectedResource));
                                }
                                else
                                {
                                    await Navigation.PushAsync(new ResourceDetails(selectedResource));
                                }
                            }
                            else
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, GeneralConstants.RESOURCENOTALLOWEDWARNING, MessageConstants.Alert_Ok);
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
        /// Books a desk without showing a booking page. It fills the shared ResourceDetailViewModel
        /// from the resource, the search date and the add-ons, picks a title, and starts
        /// SubmitBooking.
        /// </summary>
        public async Task DeskBooking(Resource resourceDetail)
        {
            try
            {
                ResourceDetailViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();
                ResourceDetailViewModel.Resource = resourceDetail;
                // Auto add-ons are loaded first, because the add-on count below reads the shared
                // ResourceAutoAddonsList that this call is expected to fill.
                await ResourceDetailViewModel.CheckAndGetResourceAutoAddons(resourceDetail.ResourceId);

                var timeConverter = new TimeSpanToTimeStringConverter();
                // The booking time text is the start and end times in the device's time format,
                // joined by a hyphen.
                ResourceDetailViewModel.BookingTime = timeConverter.ConvertTimeSpanToDeviceTime(resourceDetail.StartTime) + "-" + timeConverter.ConvertTimeSpanToDeviceTime(resourceDetail.EndTime);
                ResourceDetailViewModel.Resource.BookingDate = Shared.Instance.SearchCriteria.BookingDate;
                var autoAddOnCount = Shared.Instance.ResourceAutoAddonsList != null && Shared.Instance.ResourceAutoAddonsList.Count > 0 ? Shared.Instance.ResourceAutoAddonsList.Count : 0;
                // For example, 2 selected add-ons and 3 auto add-ons give a count of 5. With
                // Addons null, the count is 3, and with no auto add-ons only the selected ones
                // count.
                ResourceDetailViewModel.AddonCount = Shared.Instance.Addons == null ? autoAddOnCount : Shared.Instance.Addons.Count() + autoAddOnCount;

                // Binds the page to ViewModel, whose IsBusy flag SubmitBooking sets during the
                // request.
                BindingContext = ViewModel;

                // This reads Mobile_TitleOption. Only the value 2 uses
                // the configured default title, falling back to DisplayName when that is empty.
                // Non-numeric text throws in Convert.ToInt32.
                var titleOption = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, resourceDetail.PropertyId, "Mobile_TitleOption", false)?.ToString();
                if (!string.IsNullOrEmpty(titleOption) && Convert.ToInt32(titleOption) == 2)
                {
                    // A missing or empty Mobile_DefaultTitle falls back to the view model's
                    // DisplayName.
                    var defaultTitle = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, resourceDetail.PropertyId, "Mobile_DefaultTitle", false) != null ? AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, resourceDetail.PropertyId, "Mobile_DefaultTitle", false).ToString() : null;
                    ResourceDetailViewModel.BookingTitle = string.IsNullOrEmpty(defaultTitle) ? ResourceDetailViewModel.DisplayName : defaultTitle;
                }
                else
                {
                    ResourceDetailViewModel.BookingTitle = ResourceDetailViewModel.DisplayName;
                }

                // SubmitBooking is async void and is not awaited. DeskBooking returns once the
                // booking request starts, and errors inside SubmitBooking are caught there, not
                // here.
                SubmitBooking();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Sends the booking prepared in ResourceDetailViewModel and shows the result. It must run
        /// after ResourceDetailViewModel has been set, since it reads that field directly.
        /// </summary>
        private async void SubmitBooking()
        {
            // The busy indicator covers the whole request. It is cleared on each branch and again
            // at the end, so it also goes off after an exception.
            ViewModel.IsBusy = true;
            try
            {
                var isBookingSuccessfull = await ResourceDetailViewModel.BookResource();
                if (isBookingSuccessfull)
                {
                    ViewModel.IsBusy = false;
                    Shared.Instance.AvailableResourceSelected = true;
                    // On success, the main page is replaced instead of pushed, so the earlier
                    // navigation stack is dropped and the confirmation page becomes the root.
                    Xamarin.Forms.Application.Current.MainPage = new BookingConfirmation(ResourceDetailViewModel, false);
                }
                else
                {
                    ViewModel.IsBusy = false;
                    await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_BookError, MessageConstants.Alert_Ok);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            ViewModel.IsBusy = false;
        }
    }
}
