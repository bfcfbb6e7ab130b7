/*
 * Hosts a web floor plan in a hybrid web view and turns a selection made there into the native
 * booking flow. InitailMethod builds the page URL for one of three modes (colleague search,
 * arrival from My Bookings, plain floor plan), picking a short or long query string by comparing
 * the web app version with BaseVersion6733. When the page posts JSON back, the registered action
 * stores the parsed FloorPlanToMobile and its attendees in Shared.Instance and starts
 * SetSearchCriteria on a background task. SetSearchCriteria converts the selected times, fills
 * Shared.Instance.SearchCriteria, gets the resource from ResourceDetailViewModel and pushes a
 * service or details page on the main thread.
 */
using CommonServiceLocator;
using ELBEREN.CustomRenderers;
using ELBEREN.Models;
using ELBEREN.Models.HybridWebViewModels;
using ELBEREN.Services;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TimeZoneConverter;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using ELBEREN.Contracts;
using Version = System.Version;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FloorPlan : ContentPage
    {
        /// <summary>
        /// Resolved from the service locator and used as the page's BindingContext; its IsBusy is
        /// raised at construction and on each web callback, and lowered by navigation, the end of
        /// SetSearchCriteria or a failure in it.
        /// </summary>
        public FloorPlanViewModel ViewModel { get; set; }
        private IApiHelper _apiHelper;
        public ResourceDetailViewModel _resourceDetailViewModel;
        public Resource _resource;
        public AvailableViewModel _avlbleViewModel;
        /// <summary>
        /// Last payload posted by the web page; SetSearchCriteria reads every booking field from
        /// it, so it must be set before that method runs.
        /// </summary>
        public FloorPlanToMobile _floorPlanToMobile;
        /// <summary>
        /// Compared with BaseVersion6733 to decide whether the URL carries only AppUserId or the
        /// full user profile in its query string.
        /// </summary>
        public Version Currentversion { get; set; }
        public Version BaseVersion6733 { get; set; }
        /// <summary>
        /// Windows time zone id of the selected property, set only by the AppVersion_V9100 branch
        /// of SetSearchCriteria when the property lookup returns rows, and read later when
        /// navigating.
        /// </summary>
        public string propertyTimeZoneId { get; set; }

        /// <summary>
        /// Opens the page in plain floor plan mode.
        /// </summary>
        public FloorPlan()
        {
            InitailMethod(false, false);
        }

        /// <summary>
        /// IsFPColleagueSearch takes precedence over IsMyBookingsToFP if both are true.
        /// </summary>
        public FloorPlan(bool IsFPColleagueSearch,bool IsMyBookingsToFP)
        {
            InitailMethod(IsFPColleagueSearch, IsMyBookingsToFP);
        }

        /// <summary>
        /// Both constructors funnel here so that the XAML, view model, URL and web callback are
        /// wired the same way in every mode.
        /// </summary>
        public void InitailMethod(bool IsFPColleagueSearch,bool IsMyBookingsToFP)
        {
            InitializeComponent();

            _apiHelper = new ApiHelper();
            Currentversion = new Version(Shared.Instance.WebAppVersion);
            BaseVersion6733 = new Version(GeneralConstants.WebAppVersion6733);
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);

            ViewModel = ServiceLocator.Current.GetInstance<FloorPlanViewModel>();

            // Stays true until Webview_Navigated fires for the loaded page.
            ViewModel.IsBusy = true;
            ViewModel.IsSearchColleage = false;

            BindingContext = ViewModel;

            //For Android page resizing when keyboard open
            Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            // Spaces in the display name become '@' before it goes into the long query string,
            // e.g. "Ann Lee" is sent as "Ann@Lee".
            var Username = Shared.Instance.User.DisplayName.Replace(' ', '@');
            if (IsFPColleagueSearch)
            {
                ViewModel.IsSearchColleage = true;
                // From BaseVersion6733 on, only AppUserId, Source and Functionality are sent;
                // older web apps also need role, name, email, primary property and language.
                if (Currentversion >= BaseVersion6733)
                {
                    hybridWebView.Uri = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_FloorPlanWebApplicationURL") + "?AppUserId=" + Shared.Instance.User.AppUserId + "&Source=mobile&Functionality=colleaguesearch";

                }
                else
                {
                    hybridWebView.Uri = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_FloorPlanWebApplicationURL") + "?roleID=" + Shared.Instance.User.RoleId + "&AppUserId=" + Shared.Instance.User.AppUserId + "&UserName=" + Username + "&Useremail=" + Shared.Instance.User.EmailAddress + "&PrimaryPropertyID=" + Shared.Instance.User.PrimaryPropertyId + "&Source=mobile&Functionality=colleaguesearch&Language=" + Shared.Instance.UserPrefLanguage;

                }
            }

            else if (IsMyBookingsToFP)
            {
                if (Currentversion >= BaseVersion6733)
                {
                    // The booking to open is taken from Shared.Instance.MyBookingsToFloorPlan,
                    // which must be filled before this page is built; the date goes as yyyy-MM-dd.
                    hybridWebView.Uri = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_FloorPlanWebApplicationURL") + "?AppUserId=" + Shared.Instance.User.AppUserId + "&Source=mobile&Functionality=mybookingstofp" + "&BookingId=" + Shared.Instance.MyBookingsToFloorPlan.BookingId + "&ResourceId=" + Shared.Instance.MyBookingsToFloorPlan.ResourceId + "&BookedDate=" + Shared.Instance.MyBookingsToFloorPlan.BookingDate.ToString("yyyy-MM-dd");
                }
                else
                {
                    hybridWebView.Uri = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_FloorPlanWebApplicationURL") + "?roleID=" + Shared.Instance.User.RoleId + "&AppUserId=" + Shared.Instance.User.AppUserId + "&UserName=" + Username + "&Useremail=" + Shared.Instance.User.EmailAddress + "&PrimaryPropertyID=" + Shared.Instance.User.PrimaryPropertyId + "&Source=mobile&Functionality=mybookingstofp" + "&Language=" + Shared.Instance.UserPrefLanguage + "&BookingId=" + Shared.Instance.MyBookingsToFloorPlan.BookingId + "&ResourceId=" + Shared.Instance.MyBookingsToFloorPlan.ResourceId + "&BookedDate=" + Shared.Instance.MyBookingsToFloorPlan.BookingDate.ToString("yyyy-MM-dd");
                }
            }

            else
            {
                // When floor plan is disabled and neither special mode is requested, no Uri is
                // assigned here.
                if (Shared.Instance.IsFloorPlanEnabled)
                {
                    if (Currentversion >= BaseVersion6733)
                    {
                        {
                            hybridWebView.Uri = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_FloorPlanWebApplicationURL") + "?AppUserId=" + Shared.Instance.User.AppUserId + "&Source=mobile&Functionality=floorplan";
                        }
                    }
                    else
                    {
                        {
                            hybridWebView.Uri = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_FloorPlanWebApplicationURL") + "?roleID=" + Shared.Instance.User.RoleId + "&AppUserId=" + Shared.Instance.User.AppUserId + "&UserName=" + Username + "&Useremail=" + Shared.Instance.User.EmailAddress + "&PrimaryPropertyID=" + Shared.Instance.User.PrimaryPropertyId + "&Source=mobile&Functionality=floorplan&Language=" + Shared.Instance.UserPrefLanguage;

                        }

                    }
                }
            }

            // Runs each time the web page posts a message; data is the JSON text of a
            // FloorPlanToMobile.
            hybridWebView.RegisterAction(data =>
            {
                ViewModel.IsBusy = true;
                _floorPlanToMobile = JsonConvert.DeserializeObject<FloorPlanToMobile>(data);

                Shared.Instance.FloorPlanToMobile = _floorPlanToMobile;
                List<SelectedAttendeesList> FPAttendeesList = new List<SelectedAttendeesList>();

                if (_floorPlanToMobile.FPAttendees != null && _floorPlanToMobile.FPAttendees.Count > 0)
                {
                    // This is the same list object as the payload's FPAttendees, so removing the
                    // first entry also changes the copy held in Shared.Instance.FloorPlanToMobile.
                    FPAttendeesList = _floorPlanToMobile.FPAttendees;
                    FPAttendeesList.RemoveAt(0);
                }

                // When the payload has no attendees, an empty list is stored rather than null.
                Shared.Instance.SelectedAttendeesList = FPAttendeesList;

                // Marks that the booking flow started from the floor plan; OnAppearing clears it
                // when this page is shown again.
                Shared.Instance.IsFPToMobileServices = true;

                // Work runs off the UI thread; the only handled outcome of a failure is lowering
                // the busy indicator on the main thread, since IsBusy is bound to the UI.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await SetSearchCriteria();
                    }
                    catch (Exception)
                    {
                        Device.BeginInvokeOnMainThread(() => { ViewModel.IsBusy = false; });
                    }
                });
            });

            hybridWebView.Navigated += Webview_Navigated;
        }

        /// <summary>
        /// Hides the busy indicator once the web view finishes a navigation.
        /// </summary>
        private void Webview_Navigated(object sender, WebNavigatedEventArgs e)
        {
            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// Re-enables the master-detail swipe gesture for admins that OnAppearing disabled; an
        /// InvalidCastException when MainPage is not a MasterDetailPage is caught and ignored.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                if (Shared.Instance.User.IsAdmin)
                {
                    ((MasterDetailPage)Application.Current.MainPage).IsGestureEnabled = true;
                }
            }
            catch (Exception ex)
            {

            }
        }
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Resets the flag set by the web callback, so returning to this page ends the
                // floor plan–started flow.
                Shared.Instance.IsFPToMobileServices = false;

                // Admins get the master-detail swipe gesture turned off while this page is
                // visible, keeping the swipe for the floor plan.
                if (Shared.Instance.User.IsAdmin)
                {
                    ((MasterDetailPage)Application.Current.MainPage).IsGestureEnabled = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Called from the web callback on a background thread; relies on _floorPlanToMobile being
        /// set and ends by pushing the next page through the main thread.
        /// </summary>
        public async Task SetSearchCriteria()
        {
            // Clears any booking being edited so the next pages treat this as a new booking.
            Shared.Instance.BookingId = null;
            Shared.Instance.BookingItemId = null;
            _resourceDetailViewModel = ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();

            if (Shared.Instance.SearchCriteria == null)
            {
                Shared.Instance.SearchCriteria = new SearchCriteria();
            }

            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                Version appVersion = new Version(Shared.Instance.WebAppVersion);
                Version v9100 = new Version(GeneralConstants.AppVersion_V9100);

                // From AppVersion_V9100 on, times are converted using the property's own zone,
                // otherwise the user's zone is used.
                if (appVersion >= v9100)
                {
                    // If the property lookup returns no rows, these device-local defaults remain
                    // and the criteria get the current date and time.
                    DateTime startDate = DateTime.Now;
                    DateTime endDate = DateTime.Now;
                    // ConfigureAwait(false) means the rest of this method continues on a pool
                    // thread, which is why later UI work is posted with BeginInvokeOnMainThread.
                    var properties = await _apiHelper.GetJsonAsync<List<PrimaryPropertyDetails>>($"/api/PropertyInfo/{_floorPlanToMobile.PropertyId}").ConfigureAwait(false);
                    if (properties != null && properties.Count > 0)
                    {
                        propertyTimeZoneId = properties[0].TimeZoneGMT.ToString();
                        // TimeZoneGMT holds a Windows zone id; TZConvert maps it to an IANA id for
                        // the world territory "001", the form FindSystemTimeZoneById needs on
                        // mobile platforms.
                        TimeZoneInfo sourceTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TZConvert.WindowsToIana(propertyTimeZoneId, "001"));
                        Shared.Instance.SelectedPropertyTimeZone = sourceTimeZone;
                        startDate = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(_floorPlanToMobile.StartDatetime, sourceTimeZone);
                        endDate = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(_floorPlanToMobile.EndDatetime, sourceTimeZone);
                    }
                    Shared.Instance.SearchCriteria.BookingDate = startDate.Date;
                    Shared.Instance.SearchCriteria.StartTime = startDate.TimeOfDay;
                    Shared.Instance.SearchCriteria.EndTime = endDate.TimeOfDay;
                    Shared.Instance.SearchCriteria.StartTimeUpdated = ViewModel.GetTime(startDate.Date, startDate.TimeOfDay);
                    // Both updated times are built on the start's date, so a booking from 23:00 to
                    // 01:00 gets EndTime 01:00 paired with the start day.
                    Shared.Instance.SearchCriteria.EndTimeUpdated = ViewModel.GetTime(startDate.Date, endDate.TimeOfDay);
                }
                else
                {
                    // Item1 of the returned tuple is the converted DateTime.
                    var startDate = DependencyService.Get<IDeviceInfoService>().GetLocalTime(_floorPlanToMobile.StartDatetime, Shared.Instance.UserSpecificTimeZone).Item1;
                    var endDate = DependencyService.Get<IDeviceInfoService>().GetLocalTime(_floorPlanToMobile.EndDatetime, Shared.Instance.UserSpecificTimeZone).Item1;
                    Shared.Instance.SearchCriteria.BookingDate = startDate.Date;
                    Shared.Instance.SearchCriteria.StartTime = startDate.TimeOfDay;
                    Shared.Instance.SearchCriteria.EndTime = endDate.TimeOfDay;
                    Shared.Instance.SearchCriteria.StartTimeUpdated = ViewModel.GetTime(startDate.Date, startDate.TimeOfDay);
                    Shared.Instance.SearchCriteria.EndTimeUpdated = ViewModel.GetTime(startDate.Date, endDate.TimeOfDay);
                }
            }

            Shared.Instance.SearchCriteria.PropertyId = _floorPlanToMobile.PropertyId;
            Shared.Instance.SearchCriteria.PropertyName = _floorPlanToMobile.PropertyName;
            Shared.Instance.SearchCriteria.ResourceTypeId = _floorPlanToMobile.ResourceTypeId;
            Shared.Instance.SearchCriteria.AreaId = _floorPlanToMobile.AreaId;
            Shared.Instance.SearchCriteria.AreaName = _floorPlanToMobile.AreaName;
            Shared.Instance.SearchCriteria.LayoutId = _floorPlanToMobile.LayoutSearchId;
            Shared.Instance.SearchCriteria.Capacity = _floorPlanToMobile.Covers;
            Shared.Instance.SearchCriteria.IsAddOn = false;
            Shared.Instance.SearchCriteria.DynamicFilters = null;
            // DynamicFilters is cleared and any-time booking forced, so filters from an earlier
            // search are not carried into this one.
            Shared.Instance.SearchCriteria.IsAnyTimeBooking = true;
            Shared.Instance.SearchCriteria.AllowParticipants = _floorPlanToMobile.AllowParticipants;
            bool isService = _floorPlanToMobile.Service;
            Shared.Instance.IsChargeBackFPToMobileServices = isService;
            Shared.Instance.HideExternalVisitor = _floorPlanToMobile.IsHideExternalVisitor;
            // Covers is stored both as Capacity and, as text, as the participant limit.
            Shared.Instance.MaxParticipantCount = _floorPlanToMobile.Covers.ToString();
            Shared.Instance.AvailableServices = null;
            _resourceDetailViewModel.BookingTitle = _floorPlanToMobile.Title;

            // The view model reads the shared criteria filled above and returns the matching
            // resource, whose fields are then overwritten with the converted times.
            Resource _selectedResource = await _resourceDetailViewModel.SetSearchCriteria();
            _selectedResource.StartTime = Shared.Instance.SearchCriteria.StartTime;
            _selectedResource.EndTime = Shared.Instance.SearchCriteria.EndTime;
            // "\r\n" must be replaced before lone "\n" is removed, otherwise a stray "\r" would
            // remain; e.g. "A\r\nB\nC" becomes "A BC".
            _selectedResource.ResourceDescription = _selectedResource.ResourceDescription.Replace("\r\n", " ").Replace("\n", "");
            // Takes the label currently in shared state, before the desk/room block below replaces
            // it.
            _selectedResource.ResourceTypeLabel = Shared.Instance.ResourceLabel;
            _selectedResource.BookingDate = Shared.Instance.SearchCriteria.BookingDate;
            _selectedResource.EndTimeUpdated = Shared.Instance.SearchCriteria.EndTimeUpdated;
            _selectedResource.StartTimeUpdated = Shared.Instance.SearchCriteria.StartTimeUpdated;
            _selectedResource.AllowParticipants = Shared.Instance.SearchCriteria.AllowParticipants;

            if (_floorPlanToMobile.IsDesk)
            {
                // Default SpaceType ID For Desk in Admin
                Shared.Instance.SpaceTypeId = "5315f213-e37f-4951-9ea1-746562dd0251";
                Shared.Instance.IsDesk = true;
                Shared.Instance.ResourceLabel = "";
            }
            else
            {
                //Default SpaceType Id for Meting Room in Admin
                Shared.Instance.SpaceTypeId = "d1fcf59a-64ba-4082-912b-b409763b5f25";
                Shared.Instance.IsDesk = false;
                Shared.Instance.ResourceLabel = GeneralConstants.ROOM;
            }

            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                Version appVersion = new Version(Shared.Instance.WebAppVersion);
                Version v82 = new Version(GeneralConstants.AppVersion_V8200);
                
                // From AppVersion_V8200 on, the payload's Service flag chooses between the service
                // page and the details page; older versions always go to the service page.
                if (appVersion >= v82)
                {
                    // Navigation must run on the main thread; this lambda is only queued, so
                    // IsBusy is lowered at the end of the method possibly before the push happens.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                        {
                            Version newAppVersion = new Version(Shared.Instance.WebAppVersion);
                            Version v91 = new Version(GeneralConstants.AppVersion_V9100);
                            if (newAppVersion >= v91 && propertyTimeZoneId != null)
                            {
                                // propertyTimeZoneId is set only when the 9.1 path found a property.
                                // It is copied to shared state here, together with its resolved
                                // zone.
                                Shared.Instance.SelectedPropertyTimeZoneId = propertyTimeZoneId;
                                TimeZoneInfo sourceTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TZConvert.WindowsToIana(propertyTimeZoneId, "001"));
                                Shared.Instance.SelectedPropertyTimeZone = sourceTimeZone;
                            }
                        }

                        // Clears add-ons from any earlier booking so the next page starts without
                        // them.
                        Shared.Instance.Addons = null;
                        Shared.Instance.ResourceAutoAddonsList = null;
                        if (_floorPlanToMobile.Service)
                        {
                            // The chargeback flag set from the payload is cleared before the
                            // service page is shown.
                            Shared.Instance.IsChargeBackFPToMobileServices = false;
                            await Navigation.PushAsync(new ResourceService(_selectedResource));

                        }
                        else
                        {
                            await Navigation.PushAsync(new ResourceDetails(_selectedResource));

                        }

                    });

                }
                else
                {

                    Device.BeginInvokeOnMainThread(async () =>
                    {

                        if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                        {
                            Version newAppVersion = new Version(Shared.Instance.WebAppVersion);
                            Version v91 = new Version(GeneralConstants.AppVersion_V9100);
                            // Unlike the branch above, this one does not check propertyTimeZoneId
                            // for null before resolving it.
                            if (newAppVersion >= v91)
                            {
                                Shared.Instance.SelectedPropertyTimeZoneId = propertyTimeZoneId;
                                TimeZoneInfo sourceTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TZConvert.WindowsToIana(propertyTimeZoneId, "001"));
                                Shared.Instance.SelectedPropertyTimeZone = sourceTimeZone;
                            }
                        }
                        await Navigation.PushAsync(new ResourceService(_selectedResource));

                    });



                }
            }

            // Reached on the background thread after navigation has been queued; exceptions before
            // this point skip it and are handled by the caller's catch.
            ViewModel.IsBusy = false;
        }
    }
}
