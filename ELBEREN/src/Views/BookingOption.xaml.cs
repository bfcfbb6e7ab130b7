/*
 * Drives a booking start page of tiles for booking a room or desk, listing bookings, scanning a
 * code and opening a floor plan, plus a tappable profile image. The constructor wires a tap
 * recognizer to each tile, binds the page to a view model resolved from the service locator,
 * applies the client background color and iOS padding, and starts tile arrangement without waiting
 * for it. OnAppearing runs on every showing: it clears the shared edit-booking state, shows the
 * hamburger stack only to admins, loads favourites on newer web app versions and refreshes the
 * profile image. Every tile handler first awaits CheckServerStatus, which repeats a retry alert
 * until the server answers or the user cancels, and only on success navigates or opens a web view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using ELBEREN.CustomRenderers;
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Version = System.Version;

namespace ELBEREN.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingOption : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Resolved once in the constructor and also set as BindingContext, so the page's bindings
        /// and the busy flag toggled by CheckServerStatus refer to the same instance.
        /// </summary>
        BookingOptionViewModel ViewModel;
        public Dictionary<string, string> ReplaceColor { get; set; }
        /// <summary>
        /// Parsed once at construction from the shared web app version, so FloorPlan_Tapped
        /// compares against that value even if the shared string changes later.
        /// </summary>
        public Version Currentversion { get; set; }
        /// <summary>
        /// Threshold for FloorPlan_Tapped: at or above it the floor plan URL carries only
        /// AppUserId, Source and Functionality; below it the URL also carries role, user name,
        /// email, property and language.
        /// </summary>
        public Version BaseVersion6733 { get; set; }
        public BookingOption()
        {
            InitializeComponent();
            // Unlike OnAppearing, this parse has no blank check, so WebAppVersion must already
            // hold a string that System.Version accepts; null throws ArgumentNullException and a
            // malformed string throws a format or argument exception.
            Currentversion = new Version(Shared.Instance.WebAppVersion);
            BaseVersion6733 = new Version(GeneralConstants.WebAppVersion6733);

            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
            // Resolved before the recognizers are wired and before BindingContext is assigned.
            ViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<BookingOptionViewModel>();

            // Profile image clicked
            var imageRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // The same recognizer instance is added to both profile views below; OnAppearing makes
            // only one of them visible at a time, so either one opens the profile page.
            imageRecognizer.Tapped += (s, e) =>
            {
                OnEditLabelClicked();
            };
            imgProfile1.GestureRecognizers.Add(imageRecognizer);
            imgProfileSVG1.GestureRecognizers.Add(imageRecognizer);



            // On Click Book A Room
            TapGestureRecognizer bookRoomTap = new TapGestureRecognizer();
            // Each tile handler is wrapped in a SingleClick instance, and the recognizer calls
            // that instance's Click rather than the handler directly.
            bookRoomTap.Tapped += new SingleClick(BookRoom_Tapped).Click;
            frmBookRoom.GestureRecognizers.Add(bookRoomTap);

            // On Click Book A Desk
            TapGestureRecognizer bookDeskTap = new TapGestureRecognizer();
            bookDeskTap.Tapped += new SingleClick(BookDesk_Tapped).Click;
            frmBookDesk.GestureRecognizers.Add(bookDeskTap);

            // On Click BookingList
            TapGestureRecognizer myBookingsTap = new TapGestureRecognizer();
            myBookingsTap.Tapped += new SingleClick(BookingList_Tapped).Click;
            frmMyBooking.GestureRecognizers.Add(myBookingsTap);

            // On Click Scan
            TapGestureRecognizer scanTap = new TapGestureRecognizer();
            scanTap.Tapped += new SingleClick(Scan_Tapped).Click;
            frmScan.GestureRecognizers.Add(scanTap);


            // On Click FloorPlan 
            TapGestureRecognizer floorPlanTap = new TapGestureRecognizer();
            floorPlanTap.Tapped += new SingleClick(FloorPlan_Tapped).Click;
            frmFloorPlan.GestureRecognizers.Add(floorPlanTap);

            // On Click Floorplan Colleague
            TapGestureRecognizer floorPlanColleagueTap = new TapGestureRecognizer();
            // The colleague tile shares FloorPlan_Tapped with the floor plan tile; the handler
            // tells them apart by the tapped frame's StyleId.
            floorPlanColleagueTap.Tapped += new SingleClick(FloorPlan_Tapped).Click;
            frmFloorPlanColleague.GestureRecognizers.Add(floorPlanColleagueTap);

            BindingContext = ViewModel;

            // The indexer throws KeyNotFoundException if ClientBackGroundColor was never stored,
            // so the key must be set before this page is built; the value must also be a hex color
            // string that Color.FromHex accepts.
            subgrid.BackgroundColor = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
            rootgrid.BackgroundColor = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());

            // The iOS top padding depends on the screen size: an exact 750 by 1334 pixel display
            // gets 25 and 28, and any other size gets 33 and 40 plus extra left and top padding on
            // txthome.
            if (Device.RuntimePlatform == Device.iOS)
            {
                var mainDisplayInfo = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
                var width = mainDisplayInfo.Width;
				var height = mainDisplayInfo.Height;
				if(width == 750 && height == 1334)
                {
                    rootgrid.Padding = new Thickness(0, 25, 0, 0);
                    logoStatck.Padding = new Thickness(0, 28, 0, 0);
                }
				else
                {
                    rootgrid.Padding = new Thickness(0, 33, 0, 0);
                    logoStatck.Padding = new Thickness(0, 40, 0, 0);
                    txthome.Padding = new Thickness(20,10,0,0);
                }
                rootgrid.BackgroundColor = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
            }


            // Not awaited: the constructor returns and DynamicChangeSVGColors runs before the
            // tiles are arranged, and CheckButtonFlags moves the layout work back onto the main
            // thread.
            Task.Run(async () =>
            {
                await CheckButtonFlags();
            });
            DynamicChangeSVGColors();
        }

        /// <summary>
        /// Runs on every showing of the page, including a return from SearchResource, MyBookings or
        /// ProfilePage, so the resets below take effect each time and not only once.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (!Shared.Instance.User.IsAdmin)   //Cannot access administration for non admin
                humburgerStack.IsVisible = false;
            else
                humburgerStack.IsVisible = true;

            // Both the live edit-booking values and their Temp copies are cleared, so a room or
            // desk booking started from here is treated as new rather than as an edit of an
            // earlier one.
            Shared.Instance.IsEditBooking = false;
            Shared.Instance.EditSelectedAddonsData = null;
            Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking = false;
            Shared.Instance.SelectedResourceBookingId = string.Empty; // Reset the ids
            Shared.Instance.SelectedResourceBookingTypeId = string.Empty;
            Shared.Instance.EditBookingTitle = string.Empty;
            Shared.Instance.EditBookingNotes = string.Empty;
            Shared.Instance.FloorPlanToMobile = null;
            Shared.Instance.IsFPToMobileServices = false;
            Shared.Instance.IsTimeZoneCheck = false;
            Shared.Instance.TempEditSelectedAddonsData = null;
            Shared.Instance.TempIsEditBooking = false;
            Shared.Instance.TempIsClientMatterorGLcodeEnabledinEditBooking = false;
            Shared.Instance.TempSelectedResourceBookingId = string.Empty; // Reset the ids
            Shared.Instance.TempSelectedResourceBookingTypeId = string.Empty;
            Shared.Instance.TempEditBookingTitle = string.Empty;
            Shared.Instance.TempEditBookingNotes = string.Empty;

            // The web app version is checked for blank before parsing here; favourites load only
            // when it is at least the V8400 constant and IsFavouriteEnable is set, and the await
            // finishes before the profile image is updated.
            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                var baseVersion = new Version(GeneralConstants.AppVersion_V8400);
                if (webAppVersion >= baseVersion)
                {
                    if(Shared.Instance.IsFavouriteEnable)
                    {
                        await ViewModel.LoadFavouriteResources();
                    }
                }
            }
            // A photo path containing userwhiteicon selects the SVG placeholder with no frame; any
            // other path shows the framed image. ProfilePhotoPath must not be null here, or
            // Contains throws.
            if (Shared.Instance.User.ProfilePhotoPath.Contains("userwhiteicon"))
            {
                imgProfile1.IsVisible = false;
                imgframe.IsVisible = false;
                imgProfileSVG1.IsVisible = true;
            }
            else
            {
                imgProfile1.IsVisible = true;
                imgframe.IsVisible = true;
                imgProfileSVG1.IsVisible = false;
            }

            // Queued to the main thread, so the frame size is applied after OnAppearing has gone
            // on to set the image sources; a corner radius of 18 on a 35 by 34 frame gives an
            // almost round outline.
            Device.BeginInvokeOnMainThread(() =>
            {
                imgframe.Margin = new Thickness(0, 5, 0, 5);
                imgframe.CornerRadius = 18;
                imgframe.HeightRequest = 35;
                imgframe.WidthRequest = 34;
            });

            imgProfile1.Source = Shared.Instance.User.ProfilePhotoPath;
            imgProfileSVG1.Source = Shared.Instance.User.ProfilePhotoPath;
            // Sends with an empty string as sender, "Profile" as the message and "ProfileUpdated"
            // as the argument, so only subscribers registered for string senders and the "Profile"
            // message receive it.
            MessagingCenter.Send<string, string>(string.Empty, "Profile", "ProfileUpdated");
        }

        private async Task CheckButtonFlags()
        {
            // The tiles are placed by the mobile settings; layout changes belong on the main thread.
            await Device.InvokeOnMainThreadAsync(ArrangeButtons);
        }

        /// <summary>
        /// The comparison is exact and case sensitive: only "False" moves the bookings tile to row
        /// 2, column 0, spanning two columns, and hides the scan tile; any other value, including
        /// null, leaves the layout unchanged.
        /// </summary>
        private void CheckScanButtonFlag()
        {
            try
            {
                if (AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_AllowedCodeScan") == "False")
                {
                    Grid.SetRow(frmMyBooking, 2);
                    Grid.SetColumn(frmMyBooking, 0);
                    Grid.SetColumnSpan(frmMyBooking, 2);
                    frmScan.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Opened by either profile image through the shared recognizer from the constructor.
        /// </summary>
        async void OnEditLabelClicked()
        {
            await Navigation.PushAsync(new ProfilePage());
        }

        /// <summary>
        /// Marshals PageHelper.RedirectToHome onto the main thread so it can be called from a
        /// background continuation.
        /// </summary>
        private void RedirectToHome()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                PageHelper.RedirectToHome();
            });
        }
        /// <summary>
        /// The room and desk handlers differ only in the space type id, the IsDesk flag and the
        /// resource label they write to the shared instance before pushing the same SearchResource
        /// page.
        /// </summary>
        private async void BookRoom_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (await CheckServerStatus())
                {
                    if (Shared.Instance.User.CanBook)
                    {
                        Shared.Instance.SpaceTypeId = "d1fcf59a-64ba-4082-912b-b409763b5f25";
                        Shared.Instance.IsDesk = false;
                        Shared.Instance.ResourceLabel = GeneralConstants.ROOM;
                        await Navigation.PushAsync(new SearchResource());
                    }
                    else
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.BookOption_Room_NotAuthorized, MessageConstants.Alert_Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }


        /// <summary>
        /// ButtonGrid is disabled only after the server check succeeds and is enabled again once
        /// navigation or the alert has completed, so no other tile responds while the push is in
        /// progress.
        /// </summary>
        private async void BookDesk_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (await CheckServerStatus())
                {
                    ButtonGrid.IsEnabled = false;
                    if (Shared.Instance.User.CanBook)
                    {
                        Shared.Instance.SpaceTypeId = "5315f213-e37f-4951-9ea1-746562dd0251";
                        Shared.Instance.IsDesk = true;
                        Shared.Instance.ResourceLabel = GeneralConstants.DESK;
                        await Navigation.PushAsync(new SearchResource());
                    }
                    else
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.BookOption_Desk_NotAuthorized, MessageConstants.Alert_Ok);
                    }
                    ButtonGrid.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Unlike the other tile handlers, this one has no try/catch around the server check or the
        /// navigation.
        /// </summary>
        private async void BookingList_Tapped(object sender, EventArgs e)
        {
            if (await CheckServerStatus())
            {
                await Navigation.PushAsync(new MyBookings());
            }
        }

        private async void Scan_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (await CheckServerStatus())
                {
                    // Requires exactly "True"; with a value other than "True" or "False" the scan
                    // tile stays visible, because CheckScanButtonFlag hides it only on "False",
                    // but tapping it shows the no-access alert.
                    if (AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_AllowedCodeScan") == "True")
                    {
                        if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await DisplayAlert(MessageConstants.Photo_NoCamera_Header, MessageConstants.Photo_NoCamera_Message, MessageConstants.Alert_Ok);
                            return;
                        }

                        // A denied or restricted camera permission returns false and the handler
                        // ends without a message.
                        bool isCameraPermissionGranted = await CheckAndRequestCameraPermission();
                        if (isCameraPermissionGranted)
                        {
                            await Navigation.PushAsync(new ScanResource());
                        }
                    }
                    else
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Scan_NoAccess, MessageConstants.Alert_Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Asks the user only when the current status is not Granted, and returns true only when
        /// the final status is Granted; every other status, such as Denied, gives false.
        /// </summary>
        public async Task<bool> CheckAndRequestCameraPermission()
        {
            var permissionStatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
            if (permissionStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                permissionStatus = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
            }
            return permissionStatus == Xamarin.Essentials.PermissionStatus.Granted;
        }


        /// <summary>
        /// The sender must be a Frame with a StyleId, because the cast and the StyleId read run
        /// before the try block.
        /// </summary>
        private async void FloorPlan_Tapped(object sender, EventArgs e)
        {
            var tappedFrame = sender as Frame;
            var selectedFrame = tappedFrame.StyleId.ToString();

            try
            {
                // The floor plan culture is stored before the server check, so it is updated even
                // when the check fails or the user cancels the retry.
                Shared.Instance.UserPrefLanguage = ViewModel.GetCultureForFloorPlan();

                if (await CheckServerStatus())
                {
                    var siteURL = Shared.Instance.ApiUrl;

                    // Android always pushes the native FloorPlan page; the colleague tiles pass
                    // (true, false) and every other tile uses the parameterless constructor. On
                    // any platform other than Android or iOS nothing happens after the server
                    // check.
                    if (Device.OS == TargetPlatform.Android)
                    {
                        if (selectedFrame == "frmFloorPlanColleague" || selectedFrame == "frmFloorPlanColleague1")
                        {
                            await Navigation.PushAsync(new FloorPlan(true, false));
                        }
                        else
                        {
                            await Navigation.PushAsync(new FloorPlan());
                        }
                    }
                    else if (Device.OS == TargetPlatform.iOS)
                    {
                        // On iOS the web view path applies only when the API URL contains
                        // ".local"; otherwise iOS pushes the same native pages as Android.
                        if (siteURL.Contains(".local"))
                        {
                            var userName = Shared.Instance.User.DisplayName;
                            // Every space in the display name becomes '@' before it is put into
                            // the query string, so "First Last" is sent as "First@Last".
                            userName = userName.Replace(' ', '@');
                            try
                            {
                                if (selectedFrame == "frmFloorPlanColleague" || selectedFrame == "frmFloorPlanColleague1")
                                {
                                    if (Currentversion >= BaseVersion6733)
                                    {
                                        string floorPlanWebURL = $"{AppSettingHelper.GetGlobalSettingValueByKey("Mobile_FloorPlanWebApplicationURL")}" + "?AppUserId=" + Shared.Instance.User.AppUserId + "&Source=mobile&Functionality=colleaguesearch";
                                        DependencyService.Get<IDeviceInfoService>().LoadWebView(floorPlanWebURL);
                                    }
                                    else
                                    {
                                        string floorPlanWebURL = $"{AppSettingHelper.GetGlobalSettingValueByKey("Mobile_FloorPlanWebApplicationURL")}" + "?roleID=" + Shared.Instance.User.RoleId + "&AppUserId=" + Shared.Instance.User.AppUserId + "&UserName=" + userName + "&Useremail=" + Shared.Instance.User.EmailAddress + "&PrimaryPropertyID=" + Shared.Instance.User.PrimaryPropertyId + "&Source=mobile&Functionality=colleaguesearch&Language=" + Shared.Instance.UserPrefLanguage;
                                        DependencyService.Get<IDeviceInfoService>().LoadWebView(floorPlanWebURL);
                                    }
                                }
                                else
                                {
                                    // The plain floor plan web view opens only when
                                    // IsFloorPlanEnabled is set, so tapping the floor plan tile
                                    // does nothing on this path when it is off; the colleague
                                    // search above has no such gate.
                                    if (Shared.Instance.IsFloorPlanEnabled)
                                    {
                                        if (Currentversion >= BaseVersion6733)
                                        {
                                            string floorPlanWebURL = $"{AppSettingHelper.GetGlobalSettingValueByKey("Mobile_FloorPlanWebApplicationURL")}" + "?AppUserId=" + Shared.Instance.User.AppUserId + "&Source=mobile&Functionality=floorplan";
                                            DependencyService.Get<IDeviceInfoService>().LoadWebView(floorPlanWebURL);
                                        }
                                        else
                                        {
                                            string floorPlanWebURL = $"{AppSettingHelper.GetGlobalSettingValueByKey("Mobile_FloorPlanWebApplicationURL")}" + "?roleID=" + Shared.Instance.User.RoleId + "&AppUserId=" + Shared.Instance.User.AppUserId + "&UserName=" + userName + "&Useremail=" + Shared.Instance.User.EmailAddress + "&PrimaryPropertyID=" + Shared.Instance.User.PrimaryPropertyId + "&Source=mobile&Functionality=floorplan" + "&Language=" + Shared.Instance.UserPrefLanguage;
                                            DependencyService.Get<IDeviceInfoService>().LoadWebView(floorPlanWebURL);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                            }
                        }
                        else
                        {
                            if (selectedFrame == "frmFloorPlanColleague" || selectedFrame == "frmFloorPlanColleague1")
                            {
                                await Navigation.PushAsync(new FloorPlan(true, false));
                            }
                            else
                            {
                                await Navigation.PushAsync(new FloorPlan());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Clears the busy flag before the alert. Retry calls CheckServerStatus again, which can
        /// show this alert again, so the loop repeats until the server answers (true) or the user
        /// picks Cancel (false).
        /// </summary>
        public async Task<bool> DisplayRetryAlert()
        {
            ViewModel.IsBusy = false;
            if (await Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLConnectionFailed, MessageConstants.Alert_Retry, MessageConstants.Alert_Cancel))
            {
                return await CheckServerStatus();
            }
            else
            {
                ViewModel.IsBusy = false;
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the view model reports a connection, either straight away or
        /// after retries. An exception from the check or the retry alert is logged and returns
        /// false with no alert, and the busy flag is cleared on every path.
        /// </summary>
        public async Task<bool> CheckServerStatus()
        {
            ViewModel.IsBusy = true;
            try
            {
                var IsConnected = await ViewModel.CheckServerStatus(string.Empty);
                ViewModel.IsBusy = false;

                if (IsConnected)
                    return IsConnected;
                else
                    return await DisplayRetryAlert();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            ViewModel.IsBusy = false;
            return false;
        }

        /// <summary>
        /// Builds a mapping from the fill:#7D6992; style to the client background color, so a
        /// stored "#123456" gives the replacement "fill:#123456;"; the key is checked for presence
        /// and emptiness before it is read.
        /// </summary>
        public void DynamicChangeSVGColors()
        {
            try
            {
                if (Application.Current.Properties.ContainsKey("ClientBackGroundColor") &&
                    !string.IsNullOrEmpty(Application.Current.Properties["ClientBackGroundColor"].ToString()))
                {
                    Dictionary<string, string> replaceDict = new Dictionary<string, string>();
                    replaceDict.Add($"fill:#7D6992;", $"fill:{ Application.Current.Properties["ClientBackGroundColor"].ToString()};");
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Casts the main page to Home to set IsPresented to true; if the main page is not a Home,
        /// the InvalidCastException is caught and logged.
        /// </summary>
        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            try
            {
                ((Home)Xamarin.Forms.Application.Current.MainPage).IsPresented = true;
                var homeMaster = new HomeMaster();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

    }
}
