/*
 * Lets a signed-out user or an admin set the server base URL and an optional company key, typed or
 * scanned from a QR code, and then either check that server's compatibility or switch the app to
 * it. The constructor fills the view model from a stored application property and the shared model
 * singleton, and keeps the current URL and key in the Temp fields so the key can be put back
 * later. Both buttons go through CheckServerStatus, which validates the URL, reaches the server,
 * reads its web app version and applies the company key rule before it calls UpdateAPI or
 * CompatibilityCheck. A MessagingCenter subscription reacts to the MDM app-config message by
 * choosing the next main page. OnDisappearing restores or clears the key, depending on the token
 * error and force flags.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ELBEREN.CustomRenderers;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using static ELBEREN.Utilities.GeneralConstants;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateApiUrl : ContentPage
    {
        /// <summary>
        /// Parsed in CheckServerStatus from the shared WebAppVersion string and compared with
        /// BaseVersion6740 to decide whether a company key is required.
        /// </summary>
        public System.Version Currentversion { get; set; }
        public System.Version BaseVersion6740 { get; set; }
        /// <summary>
        /// Resolved from the service locator in the constructor and used as the page's binding
        /// context; ApiBaseURL and CompanyKey are edited by the user or filled in by a scan.
        /// </summary>
        public AdminResourceViewModel ViewModel;
        /// <summary>
        /// Created only in InitializeScanner, so it stays null until a scan has started on a device
        /// with a camera.
        /// </summary>
        ZXingScannerView zxing;
        ZXingDefaultOverlay overlay;
        public string _currentAPIURL { get; set; }
        public string _currentCompanyKey { get; set; }
        public bool _isAPIValid { get; set; }
        public UpdateApiUrl()
        {

            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
            ViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<AdminResourceViewModel>();
            // Starts from the shared ApiUrl; a non-empty stored "ApiBaseUrl" application property
            // takes precedence over it.
            string value = Models.Shared.Instance.ApiUrl;
            if (Application.Current.Properties.ContainsKey("ApiBaseUrl") && !string.IsNullOrEmpty(Application.Current.Properties["ApiBaseUrl"].ToString()))
            {
                value = Application.Current.Properties["ApiBaseUrl"].ToString();
            }
            ViewModel.ApiBaseURL = value;
            ViewModel.CompanyKey = Models.Shared.Instance.CompanyKey;
            // Only a null URL shows the empty-space element. For example, a shared ApiUrl of ""
            // with no stored property gives "", which is not null, so the element stays hidden.
            if (value == null)
            {
                EmptySapce.IsVisible = true;
            }
            else
            {
                EmptySapce.IsVisible = false;
            }

            // Keeps the current URL and key in the Temp fields before the user edits anything;
            // UpdateAPI and OnDisappearing later restore the key from TempCurrentCompanyKey.
            if (!string.IsNullOrEmpty(Models.Shared.Instance.ApiUrl))
            {
                Models.Shared.Instance.TempCurrentAPI = Models.Shared.Instance.ApiUrl;
            }
            if (!string.IsNullOrEmpty(Models.Shared.Instance.CompanyKey))
            {
                Models.Shared.Instance.TempCurrentCompanyKey = Models.Shared.Instance.CompanyKey;
            }

            // When the company key is not forced, the field starts blank and both the stored key
            // and its saved copy are wiped, so there is nothing to restore later.
            if (!Models.Shared.Instance.isForceCompanyKey)
            {
                ViewModel.CompanyKey = "";
                Models.Shared.Instance.CompanyKey = "";
                Models.Shared.Instance.TempCurrentCompanyKey = "";
            }
            // Update performs the full switch, while CheckCompatibility only reports; both reach
            // CheckServerStatus, with isUpdate set to true or false.
            Update.Clicked += new SingleClick(Update_Clicked).Click;
            CheckCompatibility.Clicked += new SingleClick(CheckCompatibility_Clicked).Click;
            // Set after the view model is populated, so the bindings first read the seeded URL and
            // key.
            BindingContext = ViewModel;
            // Subscribes this page instance to the MDM config message; nothing here unsubscribes
            // it.
            ReadMDMAppConfig();
        }

        /// <summary>
        /// Asks for camera permission first. When permission is granted, it hides the edit layout
        /// and the navigation bar, builds a new scanner and shows the scan layout. When permission
        /// is refused, the scan layout stays hidden and the edit layout is left as it was.
        /// </summary>
        private async void UpdateBarcode_Clicked(object sender, EventArgs e)
        {
            try
            {
                if ((await CheckAndRequestCameraPermission()) == true)
                {
                    UpdateApiLayout.IsVisible = false;
                    NavigationPage.SetHasNavigationBar(this, false);
                    InitializeScanner();
                    // zxing is still null when InitializeScanner returned early for lack of a
                    // camera on the first attempt.
                    if (zxing != null)
                    {
                        zxing.IsAnalyzing = true;
                        zxing.IsScanning = true;
                    }
                    if (Device.RuntimePlatform == "iOS")
                        Back.Margin = 5;
                    ScancodeLayout.IsVisible = true;
                }
                else
                {
                    ScancodeLayout.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Prompts only when permission is not already granted. Any final status other than
        /// Granted, such as Denied, returns false.
        /// </summary>
        public async Task<bool> CheckAndRequestCameraPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.Camera>();
            }
            if (status == PermissionStatus.Granted)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A null key becomes "" so that CheckServerStatus copies an empty string, not null, into
        /// the shared model. An empty URL shows the inline validation text instead of contacting
        /// the server.
        /// </summary>
        private async void Update_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(ViewModel.CompanyKey))
            {
                ViewModel.CompanyKey = "";
            }
            if (!(string.IsNullOrEmpty(ViewModel.ApiBaseURL)))
            {
                await CheckServerStatus(ViewModel.ApiBaseURL, true);
            }
            else
            {
                APIUrlValidationText.IsVisible = true;
            }
        }

        /// <summary>
        /// Same URL check as Update_Clicked, but it passes isUpdate false, so only
        /// CompatibilityCheck runs and no stored setting changes.
        /// </summary>
        private async void CheckCompatibility_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(ViewModel.ApiBaseURL))
            {
                await CheckServerStatus(ViewModel.ApiBaseURL, false);
            }
            else
            {
                APIUrlValidationText.IsVisible = true;
            }
        }

        /// <summary>
        /// Undoes the layout changes made by UpdateBarcode_Clicked, shows the edit form again,
        /// re-enables the scan button and restores the navigation bar.
        /// </summary>
        private void Back_Clicked(object sender, EventArgs e)
        {
            ScancodeLayout.IsVisible = false;
            UpdateApiLayout.IsVisible = true;
            ScanQRCode.IsEnabled = true;
            NavigationPage.SetHasNavigationBar(this, true);
        }

        #region API to Update Actual API
        /// <summary>
        /// Each time the message arrives, the next main page is chosen. When a shared ApiUrl
        /// exists, the three branches cover every MDM value, so the landing page always follows; a
        /// non-blank MDM URL that differs replaces ApiUrl first. For example, ApiUrl "a" with MDM
        /// "b" sets ApiUrl to "b". Without an ApiUrl, a non-blank MDM URL is adopted and the
        /// landing page opens; otherwise a fresh UpdateApiUrl page becomes the main page.
        /// </summary>
        public void ReadMDMAppConfig()
        {
            try
            {
                // A null source argument means messages with this name are accepted from any
                // sender; the string argument is not read.
                MessagingCenter.Subscribe<object,string > (this, "ReadMDMAppConfig", (sender, arg) =>
                {
                    // Replacing MainPage touches the UI, so the work is posted to the main thread
                    // whichever thread sent the message.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.ApiUrl))
                        {
                            if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.MDMAppConfig_ApiUrl) && Models.Shared.Instance.ApiUrl == Models.Shared.Instance.MDMAppConfig_ApiUrl)
                            {
                                Application.Current.MainPage = new SetDefaultLandingPage();
                            }
                            else if(!string.IsNullOrWhiteSpace(Models.Shared.Instance.MDMAppConfig_ApiUrl) && Models.Shared.Instance.ApiUrl!= Models.Shared.Instance.MDMAppConfig_ApiUrl)
                            {
                                Models.Shared.Instance.ApiUrl = Models.Shared.Instance.MDMAppConfig_ApiUrl;
                                Application.Current.MainPage = new SetDefaultLandingPage();
                            }
                            else if (string.IsNullOrWhiteSpace(Models.Shared.Instance.MDMAppConfig_ApiUrl))
                            {
                                Application.Current.MainPage = new SetDefaultLandingPage();
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.MDMAppConfig_ApiUrl))
                            {
                                Models.Shared.Instance.ApiUrl = Models.Shared.Instance.MDMAppConfig_ApiUrl;
                                Application.Current.MainPage = new SetDefaultLandingPage();
                            }
                            else
                            {
                                Application.Current.MainPage = new UpdateApiUrl();
                            }
                        }
                    });
                }, null);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Shows the busy state and hides both validation labels. It then requires an absolute URL,
        /// asks the view model whether the server responds and fetches the web app version. If the
        /// version is at least the 6740 constant, the key is forced and no key is entered, it stops
        /// with the key validation label shown. Otherwise it hands off to UpdateAPI or
        /// CompatibilityCheck. The finally block clears IsBusy on every path.
        /// </summary>
        public async Task CheckServerStatus(string BaseURL, bool isUpdate)
        {
            ViewModel.IsBusy = true;
            CompKeyValidationText.IsVisible = false;
            APIUrlValidationText.IsVisible = false;
            try
            {
                // Copied before any validation, so the shared key holds the entered value even
                // when a later step returns early; UpdateAPI puts back the saved key when the
                // server is incompatible.
                Models.Shared.Instance.CompanyKey = ViewModel.CompanyKey;
                Uri uriResult;
                // A string without a scheme, such as "example.com/api", is not an absolute URI, so
                // it shows the not-valid alert.
                if (!Uri.TryCreate(BaseURL, UriKind.Absolute, out uriResult))
                {
                    await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLNotValid, MessageConstants.Alert_Ok);
                    ViewModel.IsBusy = false;
                    return;
                }
                if (uriResult == null || string.IsNullOrWhiteSpace(uriResult.AbsoluteUri))
                {
                    await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLNotValid, MessageConstants.Alert_Ok);
                    ViewModel.IsBusy = false;
                    return;
                }
                if (await ViewModel.CheckServerStatus(BaseURL))
                {
                    await ViewModel.GetWebAppVersion(BaseURL);
                    // A malformed version string such as "abc" makes the System.Version
                    // constructor throw; the catch below records it, and finally resets IsBusy.
                    Currentversion = new System.Version(Models.Shared.Instance.WebAppVersion);
                    BaseVersion6740 = new System.Version(GeneralConstants.WebAppVersion6740);
                    // For example, a server version of "6.8.0" with forced keys and an empty key
                    // shows the key validation label and stops before any update or check.
                    if ((Currentversion >= BaseVersion6740) && string.IsNullOrEmpty(Models.Shared.Instance.CompanyKey) && Models.Shared.Instance.isForceCompanyKey)
                    {
                        CompKeyValidationText.IsVisible = true;
                        ViewModel.IsBusy = false;
                        return;
                    }
                    if (isUpdate)
                    {
                        await UpdateAPI();
                    }
                    else
                    {
                        await CompatibilityCheck();
                    }
                }
                else
                {
                    // The retry prompt is posted to the main thread, so this call returns first
                    // and finally clears IsBusy. Choosing Retry re-enters with the same URL and
                    // mode, which sets IsBusy again; Cancel leaves the page as it is.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (await Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLConnectionFailed,MessageConstants.Alert_Retry,MessageConstants.Alert_Cancel))
                        {
                            await CheckServerStatus(BaseURL, isUpdate);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                ViewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Acts only for a signed-out user or a signed-in admin; any other signed-in user gets no
        /// response. Each branch re-validates the URL, asks the view model for the server's
        /// compatibility and then asks the user to confirm. Only after a Yes are the new key and
        /// URL stored, the token and cached settings cleared, the mobile settings fetched, the
        /// settings reset and the user logged out.
        /// </summary>
        public async Task UpdateAPI()
        {
            try
            {
                string baseURl;
                if (Models.Shared.Instance.User == null)
                {
                    baseURl = ViewModel.ApiBaseURL;
                    Uri uriResult;
                    if (!Uri.TryCreate(baseURl, UriKind.Absolute, out uriResult))
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLNotValid, MessageConstants.Alert_Ok);
                        return;
                    }
                    if (uriResult == null || string.IsNullOrWhiteSpace(uriResult.AbsoluteUri))
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLNotValid, MessageConstants.Alert_Ok);
                        return;
                    }
                    Models.Version version = await ViewModel.ValidateApiBaseUrlAndCompatibility(uriResult.AbsoluteUri);
                    // A null result skips the incompatibility handling and goes straight to the
                    // change confirmation.
                    if (version != null && !version.IsCompatible)
                    {
                        if (!string.IsNullOrEmpty(Models.Shared.Instance.TempCurrentCompanyKey))
                        {
                            // CheckServerStatus already copied the entered key into the shared
                            // model, so the saved previous key is put back once the server proves
                            // incompatible.
                            Models.Shared.Instance.CompanyKey = Models.Shared.Instance.TempCurrentCompanyKey;
                        }
                        // When the server forbids configuration, only its message is shown and
                        // nothing is changed; otherwise the user may choose to continue anyway.
                        if (!version.AllowApiConfiguration)
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, version.Message, MessageConstants.Alert_Ok);
                            return;
                        }

                        if (!await DisplayAlert(MessageConstants.Alert_Heading, version.Message + Environment.NewLine + MessageConstants.Common_Continue, GeneralConstants.YES, GeneralConstants.NO))
                        {
                            return;
                        }

                    }
                    // The signed-out confirmation uses ApiChangeAlert3 as its second line, where
                    // the admin branch uses ApiChangeAlert2.
                    if (await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiChangeAlert1 + Environment.NewLine + MessageConstants.Admin_ApiChangeAlert3, GeneralConstants.YES, GeneralConstants.NO))
                    {
                        // The key and URL are stored and the token and settings list cleared
                        // before GetMobileSettings is awaited; the reset and logout come last.
                        Models.Shared.Instance.CompanyKey = ViewModel.CompanyKey;
                        Models.Shared.Instance.ApiUrl = baseURl;
                        Models.Shared.Instance.Token = "";
                        Models.Shared.Instance.AppSettingsList = null;
                        await ViewModel.GetMobileSettings();
                        var defaultTheme = new Themes.Default();
                        PageHelper.ResetSettings();
                        PageHelper.LogOut();
                    }
                }
                else if (Models.Shared.Instance.User != null && Models.Shared.Instance.User.IsAdmin)
                {
                    baseURl = ViewModel.ApiBaseURL;
                    Uri uriResult;

                    if (!Uri.TryCreate(baseURl, UriKind.Absolute, out uriResult))
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLNotValid, MessageConstants.Alert_Ok);
                        return;
                    }

                    if (uriResult == null || string.IsNullOrWhiteSpace(uriResult.AbsoluteUri))
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLNotValid, MessageConstants.Alert_Ok);
                        return;
                    }

                    Models.Version version = await ViewModel.ValidateApiBaseUrlAndCompatibility(uriResult.AbsoluteUri);
                    if (version != null && !version.IsCompatible)
                    {
                        if (!string.IsNullOrEmpty(Models.Shared.Instance.TempCurrentCompanyKey))
                        {
                            Models.Shared.Instance.CompanyKey = Models.Shared.Instance.TempCurrentCompanyKey;
                        }
                        if (!version.AllowApiConfiguration)
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, version.Message, MessageConstants.Alert_Ok);
                            return;
                        }

                        if (!await DisplayAlert(MessageConstants.Alert_Heading, version.Message + Environment.NewLine + MessageConstants.Common_Continue, GeneralConstants.YES, GeneralConstants.NO))
                        {
                            return;
                        }
                    }

                    if (await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiChangeAlert1 + Environment.NewLine + MessageConstants.Admin_ApiChangeAlert2, GeneralConstants.YES, GeneralConstants.NO))
                    {
                        Models.Shared.Instance.CompanyKey = ViewModel.CompanyKey;
                        Models.Shared.Instance.ApiUrl = baseURl;
                        Models.Shared.Instance.Token = "";
                        Models.Shared.Instance.AppSettingsList = null;
                        await ViewModel.GetMobileSettings();
                        var defaultTheme = new Themes.Default();
                        PageHelper.ResetSettings();
                        // The flag is stored as false and saved with SavePropertiesAsync before
                        // logout, so the popup can show again.
                        Application.Current.Properties["IsProfileInstructionPopupAlreadyVisible"] = false;
                        await Application.Current.SavePropertiesAsync();
                        PageHelper.LogOut();
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Reports compatibility only and changes no stored URL, key or token. It uses the same
        /// user gate and URL checks as UpdateAPI, then shows the compatible or not-compatible text.
        /// </summary>
        public async Task CompatibilityCheck()
        {
            try
            {
                if (Models.Shared.Instance.User == null || (Models.Shared.Instance.User != null && Models.Shared.Instance.User.IsAdmin))
                {
                    Uri uriResult;

                    if (!Uri.TryCreate(ViewModel.ApiBaseURL, UriKind.Absolute, out uriResult))
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLNotValid, MessageConstants.Alert_Ok);
                        return;
                    }

                    if (uriResult == null || string.IsNullOrWhiteSpace(uriResult.AbsoluteUri))
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLNotValid, MessageConstants.Alert_Ok);
                        return;
                    }

                    Models.Version version = await ViewModel.ValidateApiBaseUrlAndCompatibility(uriResult.AbsoluteUri);
                    string currentUserLanguage;
                    if (version != null && version.IsCompatible)
                    {
                        currentUserLanguage = "";
                        try
                        {
                            // With no signed-in user, or with no language preference, the
                            // dereference throws and the catch falls back to "".
                            currentUserLanguage = Models.Shared.Instance.User.LanguagePreference.ToLower();
                        }
                        catch (Exception)
                        {
                            currentUserLanguage = "";
                        }
                        // currentUserLanguage is either a lowered string or "", never null, so
                        // this test passes and the fixed ApiResponseCompatible text is shown.
                        if (currentUserLanguage != null || !string.IsNullOrWhiteSpace(currentUserLanguage))
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, GeneralConstants.ApiResponseCompatible, MessageConstants.Alert_Ok);
                            return;
                        }
                        else
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, version.Message, MessageConstants.Alert_Ok);
                        }
                    }
                    else
                    {
                        // This path also covers a null version result, and again it shows the
                        // fixed ApiResponseNotCompatible text.
                        currentUserLanguage = "";
                        try
                        {
                            currentUserLanguage = Models.Shared.Instance.User.LanguagePreference.ToLower();
                        }
                        catch (Exception)
                        {
                            currentUserLanguage = "";
                        }
                        if (currentUserLanguage != null || !string.IsNullOrWhiteSpace(currentUserLanguage))
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, GeneralConstants.ApiResponseNotCompatible, MessageConstants.Alert_Ok);
                            return;
                        }
                        else
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, version.Message, MessageConstants.Alert_Ok);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        #region GET DYNAMIC THEME COLORS
        /// <summary>
        /// Copies stored colour properties into the application resource dictionary. A missing
        /// property key, a null value or a bad hex string throws, which stops the remaining
        /// assignments, while the resources already set keep their new colours; the exception is
        /// only recorded.
        /// </summary>
        public void GetDynamicThemeColors()
        {

            try
            {
                Application.Current.Resources["Navbarcolor"] = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
                Application.Current.Resources["DarkBackgroundColor"] = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
                Application.Current.Resources["LightBackgroundColor"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection2Colour"].ToString());
                Application.Current.Resources["ButtonColor"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection1Colour"].ToString());
                Application.Current.Resources["LoaderColor"] = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
                Application.Current.Resources["Primary"] = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
                Application.Current.Resources["SubHeaderBGColor"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection1Colour"].ToString());
                Application.Current.Resources["SubHeaderDateTimeBGColor"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection5Colour"].ToString());
                Application.Current.Resources["Active"] = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }
        #endregion GET DYNAMIC THEME COLORS

        /// <summary>
        /// Checks that a camera exists, then builds a scanner view and an overlay, attaches the
        /// scan handler and adds both views to cameraSection. Each call adds another pair of views.
        /// </summary>
        public void InitializeScanner()
        {
            try
            {
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    // The alert is not awaited, so the method returns while it is still showing,
                    // and zxing stays as it was.
                    DisplayAlert(MessageConstants.Photo_NoCamera_Header, MessageConstants.Photo_NoCamera_Message, MessageConstants.Alert_Ok);
                    return;
                }

                zxing = new ZXingScannerView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 700,
                    WidthRequest = 700
                };

                overlay = new ZXingDefaultOverlay
                {
                    TopText = MessageConstants.Barcode_HoldPhone,
                    BottomText = MessageConstants.Barcode_AutoScan
                };

                // Scan results arrive through an event, so the view-model and layout changes are
                // posted to the main thread.
                zxing.OnScanResult += (result) =>
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var scannedText = result.ToString();
                    if (!string.IsNullOrEmpty(scannedText))
                    {
                        if (scannedText.Contains(','))
                        {
                            string[] urlAndCompanyKey = scannedText.Split(',');
                            ViewModel.ApiBaseURL = urlAndCompanyKey[0];
                            ViewModel.CompanyKey = urlAndCompanyKey[1];

                            // Keeps the current URL and key before they are replaced, matching the
                            // snapshot taken in the constructor.
                            if (!string.IsNullOrEmpty(Models.Shared.Instance.ApiUrl))
                            {
                                Models.Shared.Instance.TempCurrentAPI = Models.Shared.Instance.ApiUrl;
                            }
                            if (!string.IsNullOrEmpty(Models.Shared.Instance.CompanyKey))
                            {
                                Models.Shared.Instance.TempCurrentCompanyKey = Models.Shared.Instance.CompanyKey;
                            }
                        }
                        else
                        {
                            // A URL-only code clears the key field. Only the URL is saved here,
                            // and a null check replaces the empty check used elsewhere.
                            if (Models.Shared.Instance.ApiUrl != null)
                            {
                                Models.Shared.Instance.TempCurrentAPI = Models.Shared.Instance.ApiUrl;
                            }
                            ViewModel.ApiBaseURL = scannedText;
                            ViewModel.CompanyKey = "";

                        }
                    }
                    else
                    {
                        // An empty scan shows the error alert, and the layouts are then restored
                        // as for a successful scan.
                        await Application.Current.MainPage.DisplayAlert(MessageConstants.Error_Heading, MessageConstants.Admin_ApiURLNotValid, MessageConstants.Alert_Ok);
                    }
                    ScancodeLayout.IsVisible = false;
                    UpdateApiLayout.IsVisible = true;
                    NavigationPage.SetHasNavigationBar(this, true);
                    // Scanning and analysis stop after the first result, so a new scan needs the
                    // scan button again.
                    zxing.IsScanning = false;
                    zxing.IsAnalyzing = false;
                });

                cameraSection.Children.Add(zxing);
                cameraSection.Children.Add(overlay);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion


        /// <summary>
        /// When token generation failed, the key saved before the change is put back in both the
        /// view model and the shared model, and the error flag is reset. When the key is not
        /// forced, the view-model key and its saved copy are then cleared. For example, a token
        /// error with the key not forced restores the key and then blanks both, leaving the
        /// restored value only in the shared model.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (Models.Shared.Instance.IsTokenGenerationError)
            {
                if (!string.IsNullOrEmpty(Models.Shared.Instance.TempCurrentCompanyKey))
                {
                    ViewModel.CompanyKey = Models.Shared.Instance.TempCurrentCompanyKey;
                    Models.Shared.Instance.CompanyKey = Models.Shared.Instance.TempCurrentCompanyKey;
                }
                Models.Shared.Instance.IsTokenGenerationError = false;
            }
            if (!Models.Shared.Instance.isForceCompanyKey)
            {
                ViewModel.CompanyKey = "";
                Models.Shared.Instance.TempCurrentCompanyKey = "";
            }
        }
    }
}
