/*
 * Shows what a scanned resource code returned and lets the user book the resource, check in, check
 * out or extend a booking. The constructor that takes a ScanResponse copies its ids and resource
 * details into a ScanViewModel from the service locator and works out default start and end times.
 * It then uses the scan's booking response type to choose which buttons and time controls are
 * visible. The click handlers call the view model, and on success replace
 * Application.Current.MainPage with a ScanConfirmation page built on that same view model. Many
 * steps compare Shared.Instance.WebAppVersion with a reference version: at or above it the code
 * uses ReverseEndTime and property-local text, below it EndTime, and a blank version runs neither
 * branch.
 */
using System;
using CommonServiceLocator;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Contracts;
using ELBEREN.Models.Booking;
using ELBEREN.Models.Scan;
using Shared = ELBEREN.Models.Shared;
using ELBEREN.ViewModels;
using ELBEREN.Utilities;
using TimeZoneConverter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanDetail : ContentPage
    {
        /// <summary>
        /// Taken from the service locator in the scan constructor and then used by every handler
        /// and as the page's binding context; the parameterless constructor alone leaves it null.
        /// </summary>
        ScanViewModel scanViewModel;
        /// <summary>
        /// Copied from the scan response; passed to ExtendBooking when the user extends a booking.
        /// </summary>
        private string _bookingId;
        /// <summary>
        /// Copied from the scan response; check-in and check-out act on this booking item id, not
        /// on the booking id.
        /// </summary>
        private string _bookingItemId;

        /// <summary>
        /// Base end time for extension: only the AlreadyCheckedinReadyForCheckout case sets it, and
        /// the picker handler adds the chosen interval to it rather than to the current end time,
        /// so repeated picks do not pile up. Example: 10:45 base, pick 1:30 then 0:15, end becomes
        /// 11:00 and not 12:30.
        /// </summary>
        public TimeSpan _resourceEndTime { get; set; }
        /// <summary>
        /// Starts true and is set to false on each successful book, check-in, check-out or extend
        /// path, just before the confirmation page replaces MainPage.
        /// </summary>
        bool moveToHome = true;
        public ScanDetail()
        {
            // Must run first so the named XAML controls exist before the lines below and the scan
            // constructor touch them.
            this.InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);

            // The capacity section shows only when the shared setting allows participants.
            capacityLayout.IsVisible = Shared.Instance.IsAllowParticipants;

            // Book, check-in and extend are wired through SingleClick wrappers here, not in XAML,
            // so these are their only handlers set up in this file.
            btnBookThisRoom.Clicked += new SingleClick(BookThisRoom_Clicked).Click;
            btnCheckIn.Clicked += new SingleClick(btnCheckIn_Clicked).Click;
            btnExtend.Clicked += new SingleClick(btnExtend_Clicked).Click;

            // Both end-time pickers follow the user's clock setting, e.g. 14:30 as "HH:mm" or
            // 02:30 PM as "hh:mm tt".
            endTime.Format = Shared.Instance.Is24HourFormat ? "HH:mm" : "hh:mm tt";
            propertyendTime.Format = Shared.Instance.Is24HourFormat ? "HH:mm" : "hh:mm tt";
        }

        /// <summary>
        /// Chains to this() so the controls and click handlers are ready before the scan data fills
        /// them in; any exception below is logged and an error alert shown, leaving the page as far
        /// as it got.
        /// </summary>
        public ScanDetail(ScanResponse scanResponse) : this()
        {
            try
            {
                // Refreshes the shared user-local clock from UtcNow in the user's time zone (the
                // tuple's first item); later default times are built from this value.
                Shared.Instance.UserSpecificDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                _bookingId = scanResponse.BookingId;
                _bookingItemId = scanResponse.BookingItemId;
                // Gets the view model that this page and the confirmation page share; the scan
                // fields set below are what the booking and Exchange checks read later.
                scanViewModel = ServiceLocator.Current.GetInstance<ScanViewModel>();
                scanViewModel.ScanCode = scanResponse.ScanCode;
                scanViewModel.ScanResponsePropertyId = scanResponse.ResourceLite.PropertyId;
                scanViewModel.ExchangeMailId = scanResponse.ResourceLite.ExchangeMailId;
                scanViewModel.ExchangeConfigurationName = scanResponse.ResourceLite.ExchangeConfigurationName;
                // new Version throws on a malformed version string, which jumps to the catch
                // below; a blank string skips the property time-zone lookup entirely.
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    Version currentWebAppVersion = new Version(Shared.Instance.WebAppVersion);
                    Version referenceWebAppVersion = new Version(GeneralConstants.AppVersion_V9100);
                    if (currentWebAppVersion >= referenceWebAppVersion)
                    {
                        // Shared.Instance.TimeZone is treated as a Windows zone ID and converted
                        // to IANA before lookup. An ID with no IANA mapping throws here and lands
                        // in the catch below, which logs it and leaves the page partly set up.
                        TimeZoneInfo localZone = TimeZoneInfo.FindSystemTimeZoneById(TZConvert.WindowsToIana(Shared.Instance.TimeZone));
                        Shared.Instance.SelectedPropertyTimeZone = localZone;
                    }
                }
                // The converted resource gets its default times below only when the scan carries
                // no start time.
                ResourceItem resource = ConvertScanResponseToResourceItem(scanResponse);

                DateTime FindStartTimeIntervalDate;

                // With no start time from the scan, start is the current user-local minute and
                // EndTime is GetScanBookingTime plus 30 minutes.
                if (!scanResponse.StartTime.HasValue)
                {
                    var newTime = DateTimeHelper.GetScanBookingTime();
                    // Keeps the date, hour and minute but drops seconds, so 10:07:42 becomes a
                    // start of 10:07:00.
                    var roundedTime = new DateTime(Shared.Instance.UserSpecificDateTime.Year, Shared.Instance.UserSpecificDateTime.Month, Shared.Instance.UserSpecificDateTime.Day, Shared.Instance.UserSpecificDateTime.Hour, Shared.Instance.UserSpecificDateTime.Minute, 0);
                    resource.StartTime = roundedTime.TimeOfDay;
                    resource.EndTime = newTime.AddMinutes(30).TimeOfDay;
                    // A blank web app version sets neither ReverseEndTime nor BookingDate here, so
                    // the date stays whatever the conversion produced.
                    if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                    {
                        Version currentWebAppVersion = new Version(Shared.Instance.WebAppVersion);
                        Version referenceWebAppVersion = new Version(GeneralConstants.AppVersion_V9100);
                        if (currentWebAppVersion >= referenceWebAppVersion)
                        {
                            // Uses the property time zone (Shared.Instance.TimeZone), not the
                            // user's, so ReverseEndTime and BookingDate are in property-local
                            // time.
                            FindStartTimeIntervalDate = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.TimeZone).Item1;
                            // Rounds up to the next quarter hour: 10:07 has remainder 7, adds 8
                            // and gives 10:15; 10:15 has remainder 0 and stays as it is.
                            int remMinutes = FindStartTimeIntervalDate.Minute % 15;
                            if (remMinutes != 0)
                            {

                                FindStartTimeIntervalDate = FindStartTimeIntervalDate.AddMinutes(15 - remMinutes);
                            }
                            // Drops seconds after rounding; then 10:15 gives ReverseEndTime 10:45.
                            // At 23:52 rounding gives 00:00 of the next day, so BookingDate moves
                            // to that day too.
                            DateTime roundUpDateTimeNow = new DateTime(FindStartTimeIntervalDate.Year, FindStartTimeIntervalDate.Month, FindStartTimeIntervalDate.Day, FindStartTimeIntervalDate.Hour, FindStartTimeIntervalDate.Minute, 0);
                            resource.ReverseEndTime = roundUpDateTimeNow.AddMinutes(30).TimeOfDay;
                            resource.BookingDate = roundUpDateTimeNow.Date;
                        }
                        else
                        {
                            // Below the reference version the booking date is the user-local date,
                            // not the property-local date.
                            resource.BookingDate = Shared.Instance.UserSpecificDateTime.Date;
                        }
                    }
                }
                // Must follow the date logic above so the long date matches the final BookingDate.
                scanViewModel.BookingDateLongFormat = scanViewModel.GetLongFormatDate(resource.BookingDate);
                // "\r\n" becomes a space and any remaining "\n" is removed, so "A\r\nB\nC" becomes
                // "A BC"; a null description becomes empty.
                resource.ResourceDescription = scanResponse.ResourceLite.ResourceDescription == null ? "" : scanResponse.ResourceLite.ResourceDescription.Replace("\r\n", " ").Replace("\n", "");
                // Assigned before the switch, which reads Resource for the extend button state and
                // end times.
                scanViewModel.Resource = resource;

                // The response type is an integer cast to the enum; each case sets the buttons and
                // interval controls for that state.
                switch ((ScanBarCodeBookingResponseTypeEnum)scanResponse.BookingResponseType)
                {
                    // An existing booking that is not yet checked in: check-in shows only when
                    // global check-in/out is on, and the interval stack is hidden since no time is
                    // chosen.
                    case ScanBarCodeBookingResponseTypeEnum.BookingFound:
                        if (Shared.Instance.IsEnableGlobalCheckInCheckOut)
                        {
                            btnCheckIn.IsVisible = true;
                        }
                        IntervalStack.IsVisible = false;
                        break;
                    // No booking: show the book button with the end-time picker rather than the
                    // extend up/down control.
                    case ScanBarCodeBookingResponseTypeEnum.BookingNotFound:
                        btnBookThisRoom.IsVisible = true;
                        IntervalEndTimePicker.IsVisible = true;
                        IntervalIncDec.IsVisible = false;
                        break;
                    // Already checked in: offers check-out (if enabled) and extension, and records
                    // the base end time that extension picks are added to.
                    case ScanBarCodeBookingResponseTypeEnum.AlreadyCheckedinReadyForCheckout:
                        if (Shared.Instance.IsEnableGlobalCheckInCheckOut)
                        {
                            btnCheckOut.IsVisible = true;
                        }
                        btnExtend.IsVisible = true;
                        // Extension is disabled when the resource has no free minutes after the
                        // current booking.
                        btnExtend.IsEnabled = scanViewModel.Resource.ResourceAvailableForNextMinutes > 0;
                        IntervalEndTimePicker.IsVisible = false;
                        IntervalIncDec.IsVisible = true;
                        // A blank web app version leaves _resourceEndTime at zero, so picker
                        // choices are then added to 00:00.
                        if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                        {
                            Version currentWebAppVersion = new Version(Shared.Instance.WebAppVersion);
                            Version referenceWebAppVersion = new Version(GeneralConstants.AppVersion_V9100);
                            if (currentWebAppVersion >= referenceWebAppVersion)
                            {
                                _resourceEndTime = scanViewModel.Resource.ReverseEndTime;
                            }
                            else
                            {
                                _resourceEndTime = scanViewModel.Resource.EndTime;
                            }
                        }
                        interval.Text = scanViewModel.ExtendHoursText;
                        ExtendHoursLeft(scanViewModel.Resource.EndTime);
                        break;
                    // Any other response type shows an error alert; DisplayAlert is not awaited
                    // here because a constructor cannot await.
                    default:
                        DisplayAlert(MessageConstants.Error_Heading, MessageConstants.API_Internal_Error, MessageConstants.Alert_Ok);
                        break;
                }
                // Default: show the user-time end picker; the non-primary branch may swap to the
                // property-time one.
                propertyendTime.IsVisible = false;
                endTime.IsVisible = true;
                // Scans of the user's primary property hide the schedule icon and time note; other
                // properties show the icon and, at or above the reference version, the
                // property-time frame and end picker.
                if (scanResponse.ResourceLite.PropertyId == Shared.Instance.User.PrimaryPropertyId)
                {
                    scheduleMtrlIcon.IsVisible = false;
                    timeText.IsVisible = false;

                    string scanResponseEndTime = scanViewModel.Resource.EndTimeUpdated;
                    string scanResponseEndTimeProperty = scanViewModel.Resource.SelectedPropertyLocalTimeEndText;
                }
                else
                {
                    scheduleMtrlIcon.IsVisible = true;
                    if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                    {
                        Version currentWebAppVersion = new Version(Shared.Instance.WebAppVersion);
                        Version referenceWebAppVersion = new Version(GeneralConstants.AppVersion_V9100);
                        if (currentWebAppVersion >= referenceWebAppVersion)
                        {
                            timeText.Text = GeneralConstants.SelectedPropertyTimeText;
                            frontFrame.IsVisible = false;
                            backFrame.IsVisible = true;
                            endTime.IsVisible = false;
                            propertyendTime.IsVisible = true;
                        }
                    }
                    start_alarm();
                }
                // Set last so the bindings see the fully prepared view model; an exception earlier
                // skips this line.
                this.BindingContext = scanViewModel;
            }
            catch (Exception Ex)
            {
                Crashes.TrackError(Ex);
                DisplayAlert(MessageConstants.Error_Heading, MessageConstants.API_Internal_Error, MessageConstants.Alert_Ok);
            }
        }

        #region PickerSelectedValueChanged
        /// <summary>
        /// Adds the picked interval to _resourceEndTime and stores it as ReverseEndTime or EndTime
        /// depending on the web app version; parse errors are logged only.
        /// </summary>
        private void ExtendHours_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                
                // Reads the text before the first space and splits it on ":", e.g. "1:30 hrs"
                // gives hours 1 and minutes 30; text without ":" makes time[1] throw, which the
                // catch logs.
                string[] time = extendHours.SelectedItem.ToString().Split(" ")[0].Split(":");
                ushort hours = Convert.ToUInt16(time[0]);
                ushort mins = Convert.ToUInt16(time[1]);
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    Version currentWebAppVersion = new Version(Shared.Instance.WebAppVersion);
                    Version referenceWebAppVersion = new Version(GeneralConstants.AppVersion_V9100);
                    if (currentWebAppVersion >= referenceWebAppVersion)
                    {
                        // Example: base 10:45 plus 1:30 gives ReverseEndTime 12:15.
                        scanViewModel.Resource.ReverseEndTime = _resourceEndTime.Add(new TimeSpan(hours, mins, 0));
                    }
                    else
                    {
                        scanViewModel.Resource.EndTime = _resourceEndTime.Add(new TimeSpan(hours, mins, 0));
                    }
                }
                // A 0:00 pick disables extension; any other pick enables it, even when the
                // constructor disabled it for lack of free minutes.
                if (hours == 0 && mins == 0)
                    btnExtend.IsEnabled = false;
                else
                    btnExtend.IsEnabled = true;
            }
            catch (Exception Ex)
            {
                Crashes.TrackError(Ex);
            }
        }
        #endregion

        #region Pickers

        #region Bookings
        /// <summary>
        /// Runs the checks in order (minimum length, booking right, email, time-frame restriction,
        /// Exchange free/busy), shows an alert and stops at the first one that fails, otherwise
        /// books and opens the confirmation page.
        /// </summary>
        private async void BookThisRoom_Clicked(object sender, EventArgs e)
        {
            try
            {
                //validate timeFrameRestriction
                bool isTypeRestricted = await scanViewModel.GetTimeFrameRestrictionForScanResource();
                // Both restriction lookups are awaited before any check, so they run even when a
                // later check stops the booking.
                bool isResourceRestricted = await scanViewModel.ValidateTimeFrameRestriction(scanViewModel.Resource.ResourceId);
                // Start and end are each a date plus a time of day, so a booking that crosses
                // midnight is measured correctly.
                var resourceStartTime = scanViewModel.Resource.StartDateTime.Add(scanViewModel.Resource.StartTime);
                var resourceEndTime = scanViewModel.Resource.EndDateTime.Add(scanViewModel.Resource.EndTime);
                // Bookings shorter than five minutes are refused: 10:00 to 10:04 is 4 minutes and
                // alerts, 10:00 to 10:05 goes on.
                if ((resourceEndTime - resourceStartTime).TotalMinutes < 5)
                {
                    await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.MinimumBookingTimeText, MessageConstants.Alert_Ok);
                    return;
                }
                // Users without the booking right get a not-authorized alert.
                if (Shared.Instance.User.CanBook)
                {
                    if (!string.IsNullOrWhiteSpace(Shared.Instance.User.EmailAddress))
                    {
                        // Blocks only when both the type-level and the resource-level restriction
                        // are true; either one alone lets the booking go on.
                        if (isTypeRestricted && isResourceRestricted)
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.ValidateTimeFrameRestriction, MessageConstants.Alert_Ok);
                            return;
                        }
                        // Exchange-linked resources need a free/busy check first; resources
                        // without a mail id are booked at once in the else branch.
                        if (!string.IsNullOrEmpty(scanViewModel.ExchangeMailId))
                        {

                            var checkIfBusy = await scanViewModel.CheckFreeBusyForExchangeResource(scanViewModel.ExchangeMailId, scanViewModel.ExchangeConfigurationName);
                            // A null freeBusyInfo is checked before the busy flag, so a resource
                            // whose lookup gave nothing is reported as not configured rather than
                            // free.
                            if (scanViewModel.freeBusyInfo == null)
                            {
                                await DisplayAlert(MessageConstants.Alert_Heading, string.Format(MessageConstants.ExchangeResourceNotConfiguredProperly, scanViewModel.ExchangeMailId), MessageConstants.Alert_Ok);
                                return;
                            }
                            else if (checkIfBusy)
                            {
                                await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.ValidateExchangeResource, MessageConstants.Alert_Ok);
                                return;
                            }
                            else
                            {
                                // Books with StartTime and EndTime, not ReverseEndTime; a null
                                // response means failure and shows a booking error alert.
                                BookingResponse bookingResponse = await scanViewModel.BookResource(scanViewModel.Resource.ResourceId, scanViewModel.Resource.BookingDate, scanViewModel.Resource.StartTime, scanViewModel.Resource.EndTime);
                                if (bookingResponse != null)
                                {
                                    scanViewModel.Resource.RefrenceNumber = bookingResponse.ReferenceNumber;
                                    this.moveToHome = false;
                                    // Off the primary property, the confirmation page's start and
                                    // end text is switched to the property-local values.
                                    if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                                    {
                                        Version currentWebAppVersion = new Version(Shared.Instance.WebAppVersion);
                                        Version referenceWebAppVersion = new Version(GeneralConstants.AppVersion_V9100);
                                        if (currentWebAppVersion >= referenceWebAppVersion)
                                        {
                                            if (scanViewModel.ScanResponsePropertyId == Shared.Instance.User.PrimaryPropertyId)
                                            {
                                                scanViewModel.Resource.StartTimeUpdated = scanViewModel.Resource.StartTimeUpdated;
                                                scanViewModel.Resource.EndTimeUpdated = scanViewModel.Resource.EndTimeUpdated;
                                            }
                                            else
                                            {
                                                scanViewModel.Resource.StartTimeUpdated = scanViewModel.Resource.SelectedPropertyLocalTimeText;
                                                scanViewModel.Resource.EndTimeUpdated = scanViewModel.Resource.SelectedPropertyLocalTimeEndText;
                                            }
                                        }
                                    }
                                    // MainPage is replaced rather than pushed, so the user cannot
                                    // navigate back to this page.
                                    Application.Current.MainPage = new ScanConfirmation(scanViewModel, MessageConstants.Scan_Booked_Success);
                                }
                                else
                                {
                                    await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_BookError, MessageConstants.Alert_Ok);
                                }
                            }
                        }
                        else
                        {
                            // Same booking and confirmation steps as the Exchange path, without
                            // the free/busy check.
                            BookingResponse bookingResponse = await scanViewModel.BookResource(scanViewModel.Resource.ResourceId, scanViewModel.Resource.BookingDate, scanViewModel.Resource.StartTime, scanViewModel.Resource.EndTime);
                            if (bookingResponse != null)
                            {
                                scanViewModel.Resource.RefrenceNumber = bookingResponse.ReferenceNumber;
                                this.moveToHome = false;
                                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                                {
                                    Version currentWebAppVersion = new Version(Shared.Instance.WebAppVersion);
                                    Version referenceWebAppVersion = new Version(GeneralConstants.AppVersion_V9100);
                                    if (currentWebAppVersion >= referenceWebAppVersion)
                                    {
                                        if (scanViewModel.ScanResponsePropertyId == Shared.Instance.User.PrimaryPropertyId)
                                        {
                                            scanViewModel.Resource.StartTimeUpdated = scanViewModel.Resource.StartTimeUpdated;
                                            scanViewModel.Resource.EndTimeUpdated = scanViewModel.Resource.EndTimeUpdated;
                                        }
                                        else
                                        {
                                            scanViewModel.Resource.StartTimeUpdated = scanViewModel.Resource.SelectedPropertyLocalTimeText;
                                            scanViewModel.Resource.EndTimeUpdated = scanViewModel.Resource.SelectedPropertyLocalTimeEndText;
                                        }
                                    }
                                }
                                Application.Current.MainPage = new ScanConfirmation(scanViewModel, MessageConstants.Scan_Booked_Success);
                            }
                            else
                            {
                                await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_BookError, MessageConstants.Alert_Ok);
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_EmailRequired, MessageConstants.Alert_Ok);
                    }
                }
                else
                {
                    await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.BookOption_NotAuthorized, MessageConstants.Alert_Ok);
                }
            }
            catch (Exception Ex)
            {
                Crashes.TrackError(Ex);
            }
        }
        private async void btnCheckIn_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Checks in the scanned booking item; an empty Message means success and any text
                // is shown to the user as the reason.
                CheckInCheckOutResponse checkInBookingResponse = await scanViewModel.CheckIn(_bookingItemId);
                // A null response throws here, and the catch only logs it, so no alert appears.
                if (string.IsNullOrEmpty(checkInBookingResponse.Message))
                {
                    this.moveToHome = false;
                    if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                    {
                        Version currentWebAppVersion = new Version(Shared.Instance.WebAppVersion);
                        Version referenceWebAppVersion = new Version(GeneralConstants.AppVersion_V9100);
                        if (currentWebAppVersion >= referenceWebAppVersion)
                        {
                            if (scanViewModel.ScanResponsePropertyId == Shared.Instance.User.PrimaryPropertyId)
                            {
                                scanViewModel.Resource.StartTimeUpdated = scanViewModel.Resource.StartTimeUpdated;
                                scanViewModel.Resource.EndTimeUpdated = scanViewModel.Resource.EndTimeUpdated;
                            }
                            else
                            {
                                scanViewModel.Resource.StartTimeUpdated = scanViewModel.Resource.SelectedPropertyLocalTimeText;
                                scanViewModel.Resource.EndTimeUpdated = scanViewModel.Resource.SelectedPropertyLocalTimeEndText;
                            }
                        }
                    }
                    Application.Current.MainPage = new ScanConfirmation(scanViewModel, MessageConstants.Scan_CheckIn_Success);
                }
                else
                {
                    await DisplayAlert(MessageConstants.Alert_Heading, checkInBookingResponse.Message, MessageConstants.Alert_Ok);
                }
            }
            catch (Exception Ex)
            {
                Crashes.TrackError(Ex);
            }
        }

        private async void btnCheckOut_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Checks out by the same booking item id and treats the reply like check-in: empty
                // Message means success.
                CheckInCheckOutResponse checkOutBookingResponse = await scanViewModel.CheckOut(_bookingItemId);
                if (string.IsNullOrEmpty(checkOutBookingResponse.Message))
                {
                    this.moveToHome = false;
                    if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                    {
                        Version currentWebAppVersion = new Version(Shared.Instance.WebAppVersion);
                        Version referenceWebAppVersion = new Version(GeneralConstants.AppVersion_V9100);
                        if (currentWebAppVersion >= referenceWebAppVersion)
                        {
                            if (scanViewModel.ScanResponsePropertyId == Shared.Instance.User.PrimaryPropertyId)
                            {
                                scanViewModel.Resource.StartTimeUpdated = scanViewModel.Resource.StartTimeUpdated;
                                scanViewModel.Resource.EndTimeUpdated = scanViewModel.Resource.EndTimeUpdated;
                            }
                            else
                            {
                                scanViewModel.Resource.StartTimeUpdated = scanViewModel.Resource.SelectedPropertyLocalTimeText;
                                scanViewModel.Resource.EndTimeUpdated = scanViewModel.Resource.SelectedPropertyLocalTimeEndText;
                            }
                        }
                    }
                    Application.Current.MainPage = new ScanConfirmation(scanViewModel, MessageConstants.Scan_CheckOut_Success);
                }
                else
                {
                    await DisplayAlert(MessageConstants.Alert_Heading, checkOutBookingResponse.Message, MessageConstants.Alert_Ok);
                }
            }
            catch (Exception Ex)
            {
                Crashes.TrackError(Ex);
            }
        }

        /// <summary>
        /// Sends the new end time (booking date plus the picked end) to ExtendBooking and opens the
        /// confirmation page when it returns true.
        /// </summary>
        private async void btnExtend_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Stays zero when the web app version is blank, so the requested end is midnight
                // at the start of the booking date.
                TimeSpan selectedTime = new TimeSpan();
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    Version currentWebAppVersion = new Version(Shared.Instance.WebAppVersion);
                    Version referenceWebAppVersion = new Version(GeneralConstants.AppVersion_V9100);
                    if (currentWebAppVersion >= referenceWebAppVersion)
                    {
                        selectedTime = scanViewModel.Resource.ReverseEndTime;
                    }
                    else
                    {
                        selectedTime = scanViewModel.Resource.EndTime;
                    }
                }
                // Example: booking day plus ReverseEndTime 12:15 asks for the booking to end at
                // 12:15 that day.
                if (await scanViewModel.ExtendBooking(_bookingId, scanViewModel.Resource.ResourceId, scanViewModel.Resource.BookingDate.Date.Add(selectedTime)))
                {
                    this.moveToHome = false;
                    if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                    {
                        Version currentWebAppVersion = new Version(Shared.Instance.WebAppVersion);
                        Version referenceWebAppVersion = new Version(GeneralConstants.AppVersion_V9100);
                        if (currentWebAppVersion >= referenceWebAppVersion)
                        {
                            if (scanViewModel.ScanResponsePropertyId == Shared.Instance.User.PrimaryPropertyId)
                            {
                                scanViewModel.Resource.StartTimeUpdated = scanViewModel.Resource.StartTimeUpdated;
                                scanViewModel.Resource.EndTimeUpdated = scanViewModel.Resource.EndTimeUpdated;
                            }
                            else
                            {
                                scanViewModel.Resource.StartTimeUpdated = scanViewModel.Resource.SelectedPropertyLocalTimeText;
                                scanViewModel.Resource.EndTimeUpdated = scanViewModel.Resource.SelectedPropertyLocalTimeEndText;
                            }
                        }
                    }
                    Application.Current.MainPage = new ScanConfirmation(scanViewModel, MessageConstants.Scan_Extend_Success);

                }
                else
                {
                    // A false result shows the cannot-be-extended alert and keeps the user on this
                    // page.
                    await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.BookingCannotBeExtended, MessageConstants.Alert_Ok);
                }
            }
            catch (Exception Ex)
            {
                Crashes.TrackError(Ex);
            }
        }
        #endregion

        #endregion
    }
}
