/*
 * Shows one booked resource and prepares its view model for binding. The parameterless constructor
 * wires the buttons and reads versions, and the second constructor chains to it, then turns
 * features on or off by comparing Shared.Instance.WebAppVersion with version constants from
 * GeneralConstants. Times from the ResourceItem are formatted as 12- or 24-hour text, shown in
 * labels and copied into Shared.Instance. A raw thread runs the configuration check and a Task.Run
 * runs the cancellation rules, which report back through Device.BeginInvokeOnMainThread.
 * OnAppearing and a one-shot MessagingCenter subscription move saved edit-booking values from
 * their Temp copies back into the live Shared fields.
 */
using CommonServiceLocator;
using FFImageLoading.Svg.Forms;
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Version = System.Version;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingDetails : ContentPage
    {
        /// <summary>
        /// Resolved from the service locator in the second constructor and later made the
        /// BindingContext; it stays null when only the parameterless constructor has run.
        /// </summary>
        ResourceDetailViewModel _resourceDetailViewModel;
        ScanViewModel _scanViewModel;
        /// <summary>
        /// Thread that runs the configuration check; the constructor starts it but never joins it,
        /// so the page finishes building while the check is still running.
        /// </summary>
        Thread serviceThread;
        public Version Currentversion { get; set; }
        public Version Basicversion { get; set; }
        public Version BaseVersion6733 { get; set; }
        public MyBookingsToFloorPlan myBookingsToFloorPlan = new MyBookingsToFloorPlan();
        /// <summary>
        /// Black, small, start-aligned label style.
        /// </summary>
        Style labelStyle = new Style(typeof(Label))
        {
            Setters =
                    {
                        new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                        new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) },
                        new Setter { Property = Label.HorizontalOptionsProperty, Value = LayoutOptions.Start }
                    }
        };
        /// <summary>
        /// Blue, medium, start-aligned label style.
        /// </summary>
        Style labelStyleAdmin = new Style(typeof(Label))
        {
            Setters =
                    {
                        new Setter { Property = Label.TextColorProperty, Value = Color.Blue },
                        new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                        new Setter { Property = Label.HorizontalOptionsProperty, Value = LayoutOptions.Start }
                    }
        };
        /// <summary>
        /// Black, small, end-aligned label style whose minimum width request of 80 keeps short
        /// values from collapsing the column.
        /// </summary>
        Style labelStyleRightAlign = new Style(typeof(Label))
        {
            Setters =
                    {
                        new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                        new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) },
                        new Setter { Property = Label.HorizontalOptionsProperty, Value = LayoutOptions.End },
                        new Setter { Property = MinimumWidthRequestProperty, Value = 80 }
                    }
        };
        /// <summary>
        /// The second constructor runs this first through this(), so buttons are wired and the
        /// three Version properties are set before any view model work starts.
        /// </summary>
        public BookingDetails()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
            // Each button's handler is wrapped in a SingleClick, and the wrapper's Click method is
            // what gets attached to Clicked.
            btnCheckIn.Clicked += new SingleClick((o, e) => btnCheckIn_Clicked(o, e)).Click;
            btnCheckOut.Clicked += new SingleClick((o, e) => btnCheckOut_Clicked(o, e)).Click;
            btnViewFloorPlan.Clicked += new SingleClick((o, e) => btnViewFloorPlan_Clicked(o, e)).Click;
            btnAddServices.Clicked += new SingleClick((o, e) => btnAddServices_Clicked(o, e)).Click;
            // new Version throws on an empty string, so a version not yet known is taken as 0.0.
            Currentversion = string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion) ? new Version() : new Version(Shared.Instance.WebAppVersion);
            // These constants are parsed with no try block around them, so a parse failure here
            // reaches whoever creates the page.
            Basicversion = new Version(GeneralConstants.WebAppVersion);
            BaseVersion6733 = new Version(GeneralConstants.WebAppVersion6733);
        }
        /// <summary>
        /// Builds the page for one booking: configures the view model, formats times, sets up
        /// cancellation, check-in and time-zone display by server version, then sets the binding
        /// context and the message subscription.
        /// </summary>
        public BookingDetails(ResourceItem resourceDetails)
           : this()
        {
            try
            {
                #region ViewModel Intialization...
                // ResourceItem is set to the very object passed in, so writes through
                // _resourceDetailViewModel.ResourceItem also change resourceDetails.
                _resourceDetailViewModel = ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();
                _resourceDetailViewModel.ResourceItem = resourceDetails;

                if(!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                    var appVersion_9100 = new Version(GeneralConstants.AppVersion_V9100);
                    if (webAppVersion >= appVersion_9100)
                    {
                        _resourceDetailViewModel.ResourceItem.ForcheckingPastStartDateTime = resourceDetails.ForcheckingPastStartDateTime;
                        _resourceDetailViewModel.ResourceItem.ForcheckingPastEndDateTime = resourceDetails.ForcheckingPastEndDateTime;
                    }
                }



                // Check Extended Feature List Implementation Using Version Number
                // Checking the Configuration value for Client/Matter or GL Code to enable or disable
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    // The version string is parsed again for each check, and each of these checks
                    // is guarded by IsNullOrWhiteSpace, so with no version known this block is
                    // skipped.
                    var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                    var appVersion_8200 = new Version(GeneralConstants.AppVersion_V8200);
                    if (webAppVersion>=appVersion_8200)
                    {
                        // The async lambda is the thread's start delegate; the loader flag goes up
                        // before the awaited check and down after it, and because of
                        // ConfigureAwait(false) the lowering runs on a pool thread, not the one
                        // started here.
                        serviceThread = new Thread(async() => {
                            _resourceDetailViewModel.IsClientMatterGLcodeLoaderVisible = true;
                            await _resourceDetailViewModel.ConfigurationEnableCheck().ConfigureAwait(false);
                            _resourceDetailViewModel.IsClientMatterGLcodeLoaderVisible = false;

                        });
                        // Priority and IsBackground are set before Start: once the thread has
                        // finished (it ends at its first await), setting them throws.
                        serviceThread.Priority = ThreadPriority.Normal;
                        serviceThread.IsBackground = true;
                        serviceThread.Start();
                    }
                }
                DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(resourceDetails.StartWithSetUpTime, Shared.Instance.UserSpecificTimeZoneInfo);
                DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(resourceDetails.FinishWithBreakDownTime, Shared.Instance.UserSpecificTimeZoneInfo);

                // Shown times leave out setup and breakdown: a StartWithSetUpTime of 09:30 with
                // SetupTime 15 gives "09:45 AM" or "09:45", and a FinishWithBreakDownTime of 11:00
                // with BreakdownTime 30 gives "10:30 AM" or "10:30".
                _resourceDetailViewModel.ResourceItem.StartTimeUpdated = !Shared.Instance.Is24HourFormat ? resourceDetails.StartWithSetUpTime.AddMinutes(resourceDetails.SetupTime).ToString("hh:mm tt") : resourceDetails.StartWithSetUpTime.AddMinutes(resourceDetails.SetupTime).ToString("HH:mm");
                _resourceDetailViewModel.ResourceItem.EndTimeUpdated = !Shared.Instance.Is24HourFormat ? resourceDetails.FinishWithBreakDownTime.AddMinutes(-resourceDetails.BreakdownTime).ToString("hh:mm tt") : resourceDetails.FinishWithBreakDownTime.AddMinutes(-resourceDetails.BreakdownTime).ToString("HH:mm");
                capacityLayout.IsVisible = resourceDetails.AllowParticipants; ///Enable based on resource allow participant checkbox

                // The long date is taken from the start including setup; from AppVersion_V9100 on
                // it is recomputed further down from the converted booking start.
                _resourceDetailViewModel.BookingDateLongFormat = _resourceDetailViewModel.GetLongFormatDate(_resourceDetailViewModel.ResourceItem.StartWithSetUpTime);
                _resourceDetailViewModel.IsLoaderVisibleinDetail = true;
                #endregion

                #region Create UI Layout using Properties From View Model...
                BindingMybookingsToFloorPlanData(resourceDetails);
                BindingAddServicesData(resourceDetails);


                #endregion

                #region Cancel Booking Config Settings
                // Cancellation is set up only for users with CanCancel who appear among the
                // attendees as Host with their own AppUserId; for anyone else the handler is never
                // attached and IsCancelBookingBtnVisible is not touched here.
                if (Shared.Instance.User.CanCancel)
                {
                    if (_resourceDetailViewModel.ResourceItem.Attendees != null && _resourceDetailViewModel.ResourceItem.Attendees.Any(a => a.BookingRole == "Host" && a.AppUserId == Shared.Instance.User.AppUserId))
                    {
                        // The constructor does not wait for this; .Wait() blocks a pool thread,
                        // not the UI thread, and GetCancelBRESettings already catches and tracks
                        // its own exceptions.
                        _ = Task.Run(async () =>
                        {
                            GetCancelBRESettings().Wait();
                        });
                        // The handler is attached at once, before the background rules have set
                        // IsCancelBookingBtnVisible.
                        CancelBooking.Clicked += new SingleClick((o, e) => CancelBooking_Clicked(o, e)).Click;
                    }
                }
                #endregion

                #region For Check In & CheckOut Functionality InActive
                var currentWebAppVersion = new Version(Shared.Instance.WebAppVersion);
                var appVersion_8300 = new Version(GeneralConstants.AppVersion_V8300);

                // Exactly one of the two check-in/check-out methods runs: the per-resource one
                // from AppVersion_V8300 on, the other for older servers.
                if(currentWebAppVersion >= appVersion_8300)
                {
                    EnableDisableCheckInCheckOutByResource();
                }
                else
                {
                    EnableDisableCheckInCheckOut();
                }
                #endregion

                #region toggle Changes to show "Your Time" & "Property Time"
                //Toggle implementation for Booking Details
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    var webAppVersion_V8 = new Version(Shared.Instance.WebAppVersion);
                    var appVersion_8 = new Version(GeneralConstants.WebAppVersion_V8);
                    // Servers below WebAppVersion_V8 never show the toggle, and with no version
                    // known neither branch runs, so visibility stays as laid out in XAML.
                    if (webAppVersion_V8 >= appVersion_8)
                    {
                        // The time toggle only appears when the resource's TimeZoneGMT differs
                        // from the user's zone; a match hides both the icon and its text.
                        if (_resourceDetailViewModel.ResourceItem.TimeZoneGMT == Shared.Instance.UserSpecificTimeZone)
                        {
                            scheduleMtrlIcon.IsVisible = false; 
                            timeText.IsVisible = false;
                        }
                        else
                        {
                            scheduleMtrlIcon.IsVisible = true;  //toggle button
                            Blink();  // animation of blink
                        }
                    }
                    else
                    {
                        scheduleMtrlIcon.IsVisible = false;
                        timeText.IsVisible = false;
                    }
                }
                

                // Assigned only after the item's times and flags are filled, so the first binding
                // pass reads prepared values; if anything earlier in the try block throws, this
                // line is skipped and the page has no binding context.
                BindingContext = _resourceDetailViewModel;

                #endregion
                #region subscribing message
                // Fired by OnAppearing with "True"; copies each Temp* edit value into its live
                // Shared field and only then resets the Temp* fields to null, false or empty, so
                // the copy must come first. Any payload other than "True" leaves the subscription
                // in place.
                MessagingCenter.Subscribe<string, string>(string.Empty, "AssignBackDatas", (sender, args) =>
                {
                    if (args == "True")
                    {
                        Shared.Instance.EditSelectedAddonsData = Shared.Instance.TempEditSelectedAddonsData;
                        Shared.Instance.IsEditBooking = Shared.Instance.TempIsEditBooking;
                        Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking = Shared.Instance.TempIsClientMatterorGLcodeEnabledinEditBooking;
                        Shared.Instance.SelectedResourceBookingId = Shared.Instance.TempSelectedResourceBookingId;
                        Shared.Instance.SelectedResourceBookingTypeId = Shared.Instance.TempSelectedResourceBookingTypeId;
                        Shared.Instance.EditBookingTitle = Shared.Instance.TempEditBookingTitle;
                        Shared.Instance.EditBookingNotes = Shared.Instance.TempEditBookingNotes;
                        Shared.Instance.TempEditSelectedAddonsData = null;
                        Shared.Instance.TempIsEditBooking = false;
                        Shared.Instance.TempIsClientMatterorGLcodeEnabledinEditBooking = false;
                        Shared.Instance.TempSelectedResourceBookingId = string.Empty;
                        Shared.Instance.TempSelectedResourceBookingTypeId = string.Empty;
                        Shared.Instance.TempEditBookingTitle = string.Empty;
                        Shared.Instance.TempEditBookingNotes = string.Empty;
                        // After one successful restore the subscription removes itself, so later
                        // "AssignBackDatas" messages do nothing until another BookingDetails is
                        // constructed and subscribes again.
                        MessagingCenter.Unsubscribe<string, string>("", "AssignBackDatas");
                    }
                });
                #endregion subscribing message

                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                    var appVersion_9100 = new Version(GeneralConstants.AppVersion_V9100);
                    if (webAppVersion >=appVersion_9100)
                    {
                        // From AppVersion_V9100 on, start and finish are recomputed without setup
                        // and breakdown, as for the formatted times above, and then shown in a
                        // chosen zone.
                        var StartBookingDateTime = _resourceDetailViewModel.ResourceItem.StartWithSetUpTime.AddMinutes(_resourceDetailViewModel.ResourceItem.SetupTime);
                        // SpecifyKind Unspecified removes any Kind, so the value goes to
                        // ConvertUserSpecificDateToUTC as a bare wall-clock time together with the
                        // user's zone info; GetLocalTime then takes that result into the zone
                        // shown.
                        var StartBookingUserSpecificDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(StartBookingDateTime, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);

                        var FinishBookingDateTime = _resourceDetailViewModel.ResourceItem.FinishWithBreakDownTime.AddMinutes(-_resourceDetailViewModel.ResourceItem.BreakdownTime);
                        var FinishBookingUserSpecificDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(FinishBookingDateTime, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);

                        DateTime resourceStartTime;
                        DateTime resourceEndTime = new DateTime();
                        // Same zone: the toggle is hidden and the user's zone is the only one
                        // used.
                        if (_resourceDetailViewModel.ResourceItem.TimeZoneGMT == Shared.Instance.UserSpecificTimeZone)
                        {
                            scheduleMtrlIcon.IsVisible = false; 
                            timeText.IsVisible = false;
                            resourceStartTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(StartBookingUserSpecificDateTime, Shared.Instance.UserSpecificTimeZone).Item1;
                            resourceEndTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(FinishBookingUserSpecificDateTime, Shared.Instance.UserSpecificTimeZone).Item1;

                            startTimeProperty.Text = !Shared.Instance.Is24HourFormat ? resourceStartTime.ToString("hh:mm tt") ?? ""
                                           : resourceStartTime.ToString("HH:mm") ?? "";
                            endTimeProperty.Text = !Shared.Instance.Is24HourFormat ? resourceEndTime.ToString("hh:mm tt") ?? ""
                                           : resourceEndTime.ToString("HH:mm") ?? "";
                            Shared.Instance.SelectedPropertyStartTime = !Shared.Instance.Is24HourFormat ? resourceStartTime.ToString("hh:mm tt") ?? ""
                                           : resourceStartTime.ToString("HH:mm") ?? "";
                            Shared.Instance.SelectedPropertyEndTime = !Shared.Instance.Is24HourFormat ? resourceEndTime.ToString("hh:mm tt") ?? ""
                                           : resourceEndTime.ToString("HH:mm") ?? "";
                            _resourceDetailViewModel.BookingDateLongFormat = _resourceDetailViewModel.GetLongFormatDate(resourceStartTime);
                        }
                        else
                        {
                            // Different zones: IsTimeZoneCheck picks the face. True shows
                            // frontFrame with MyTimeText in UserSpecificTimeZone; false shows
                            // backFrame with SelectedPropertyTimeText in the resource's
                            // TimeZoneGMT, so 09:00 for a user at UTC+1 reads 13:30 for a property
                            // at UTC+5:30.
                            if(Shared.Instance.IsTimeZoneCheck)
                            {
                                frontFrame.IsVisible = true;
                                backFrame.IsVisible = false;
                                timeText.Text = GeneralConstants.MyTimeText;
                                resourceStartTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(StartBookingUserSpecificDateTime, Shared.Instance.UserSpecificTimeZone).Item1;
                                resourceEndTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(FinishBookingUserSpecificDateTime, Shared.Instance.UserSpecificTimeZone).Item1;
                            }
                            else
                            {
                                timeText.Text = GeneralConstants.SelectedPropertyTimeText;
                                frontFrame.IsVisible = false;
                                backFrame.IsVisible = true;
                                resourceStartTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(StartBookingUserSpecificDateTime, _resourceDetailViewModel.ResourceItem.TimeZoneGMT).Item1;
                                resourceEndTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(FinishBookingUserSpecificDateTime, _resourceDetailViewModel.ResourceItem.TimeZoneGMT).Item1;
                            }
                            // The labels and Shared.Instance.SelectedPropertyStartTime/EndTime get
                            // the same text, so the shared copy always matches the zone on screen.
                            startTimeProperty.Text = !Shared.Instance.Is24HourFormat ? resourceStartTime.ToString("hh:mm tt") ?? ""
                                           : resourceStartTime.ToString("HH:mm") ?? "";
                            endTimeProperty.Text = !Shared.Instance.Is24HourFormat ? resourceEndTime.ToString("hh:mm tt") ?? ""
                                           : resourceEndTime.ToString("HH:mm") ?? "";
                            Shared.Instance.SelectedPropertyStartTime = !Shared.Instance.Is24HourFormat ? resourceStartTime.ToString("hh:mm tt") ?? ""
                                           : resourceStartTime.ToString("HH:mm") ?? "";
                            Shared.Instance.SelectedPropertyEndTime = !Shared.Instance.Is24HourFormat ? resourceEndTime.ToString("hh:mm tt") ?? ""
                                           : resourceEndTime.ToString("HH:mm") ?? "";
                            // The long date follows the converted start, so a zone change can move
                            // the date: 23:30 UTC shown at UTC+2 is 01:30 on the next day.
                            _resourceDetailViewModel.BookingDateLongFormat = _resourceDetailViewModel.GetLongFormatDate(resourceStartTime);
                        }
                        
                     }
                }
                

            }
            catch (Exception ex)
            {
                // Any exception ends setup at the point where it was thrown and is tracked in App
                // Center; the page is still created, but later steps such as the binding context
                // or the subscription may not have run.
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Runs on every appearance, including returning to this page; the restore message goes out
        /// only when a temp edit title is saved, so Temp values saved without a title are not
        /// restored.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Exceptions here are swallowed with no tracking, unlike in the constructor.
                if (!string.IsNullOrWhiteSpace(Shared.Instance.TempEditBookingTitle))
                {
                    MessagingCenter.Send<string, string>("", "AssignBackDatas", "True");
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Decides IsCancelBookingBtnVisible on a pool thread: visible for users who can override,
        /// visible when no rules exist, hidden when cancellation is disallowed, and otherwise
        /// visible only until the cut-off before the start.
        /// </summary>
        private async System.Threading.Tasks.Task GetCancelBRESettings()
        {
            try
            {
                // Awaits the cancellation settings for the resource's property; the rules below
                // are then read from Shared.Instance.CancellationBRESettings.
                await _resourceDetailViewModel.GetCancellationSettings(_resourceDetailViewModel.ResourceItem.PropertyId);
                // Defaults when a rule row is absent: cancellation allowed, no cut-off.
                var AllowBookingCancellation = true;
                var BookingCancellationBeforeTimeInMinutes = 0;
                if (!Shared.Instance.User.CanOverrideCancelBooking) //BRE setting will effect for Normal user
                {
                    if (Shared.Instance.CancellationBRESettings.Count > 0)
                    {
                        // Starts as UTC now and stays UTC when no web-app version is known;
                        // otherwise it becomes the current time in a chosen zone.
                        var validateDatetime = DateTime.UtcNow;
                        var AllowBookingCancellationSetting = Shared.Instance.CancellationBRESettings.Where(w => w.ControlId == "rbtnGrpAllowBookingCancellation").FirstOrDefault();
                        if (AllowBookingCancellationSetting != null)
                        {
                            // Convert.ToBoolean accepts "True" or "False" in any case; other text
                            // throws FormatException, which is caught below and leaves the button
                            // as it was.
                            AllowBookingCancellation = Convert.ToBoolean(AllowBookingCancellationSetting.Value);
                        }
                        if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                        {
                            var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                            var appVersion_9100 = new Version(GeneralConstants.AppVersion_V9100);
                            // From AppVersion_V9100 on, the zone follows IsTimeZoneCheck (the
                            // user's zone or SelectedPropertyTimeZoneId); older servers always use
                            // the user's zone.
                            if (webAppVersion >= appVersion_9100)
                            {
                                if (Shared.Instance.IsTimeZoneCheck)
                                {
                                    validateDatetime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                                }
                                else
                                {
                                    validateDatetime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.SelectedPropertyTimeZoneId).Item1;
                                }
                            }
                            else
                            {
                                validateDatetime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                            }

                        }

                        // Cut-offs are measured from StartWithSetUpTime, the start including setup
                        // time.
                        var bookingStartTime = _resourceDetailViewModel.ResourceItem.StartWithSetUpTime;
                        if (AllowBookingCancellation)
                        {

                            var BookingCancellationBeforeTimeInMinutesSetting = Shared.Instance.CancellationBRESettings.Where(w => w.ControlId == "txtAllowBookingCancellationBefore").FirstOrDefault();
                            if (BookingCancellationBeforeTimeInMinutesSetting != null)
                            {
                                // Convert.ToInt16 caps the cut-off at 32767 minutes; larger or
                                // non-numeric values throw and are caught below.
                                BookingCancellationBeforeTimeInMinutes = Convert.ToInt16(BookingCancellationBeforeTimeInMinutesSetting.Value);
                            }
                            // Visibility is written on the main thread because this method runs on
                            // a pool thread and the view model is the page's BindingContext.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Example: StartWithSetUpTime 14:00 with a cut-off of 60 gives
                                // 13:00, so the button shows at 12:59 and hides at 13:01; a
                                // cut-off of zero or less leaves it visible.
                                if (BookingCancellationBeforeTimeInMinutes > 0)
                                {
                                    bookingStartTime = _resourceDetailViewModel.ResourceItem.StartWithSetUpTime.AddMinutes(-Convert.ToInt16(BookingCancellationBeforeTimeInMinutes));

                                    if (validateDatetime <= bookingStartTime)
                                    {
                                        _resourceDetailViewModel.IsCancelBookingBtnVisible = true;
                                    }
                                    else
                                    {
                                        _resourceDetailViewModel.IsCancelBookingBtnVisible = false;
                                    }
                                }
                                else
                                {
                                    _resourceDetailViewModel.IsCancelBookingBtnVisible = true;
                                }
                            });
                        }
                        else
                        {
                            // Cancellation turned off hides the button whatever the time.
                            Device.BeginInvokeOnMainThread(() => _resourceDetailViewModel.IsCancelBookingBtnVisible = false);
                        }
                    }
                    else
                    {
                        // With no rules returned the button stays available.
                        Device.BeginInvokeOnMainThread(() => _resourceDetailViewModel.IsCancelBookingBtnVisible = true);
                    }
                }
                else //BRE setting will not effect for Admin user and Resource Supporter
                {
                    Device.BeginInvokeOnMainThread(() => _resourceDetailViewModel.IsCancelBookingBtnVisible = true);
                }
            }
            catch (Exception ex)
            {
                // On failure the error is tracked and IsCancelBookingBtnVisible keeps its previous
                // value.
                Crashes.TrackError(ex);
            }
        }
    }
}
