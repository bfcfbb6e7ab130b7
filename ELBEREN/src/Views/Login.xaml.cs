/*
 * Code-behind for the login page. The constructor resolves the two view models from the service
 * locator, wires the entry and button events and starts a background server check that reveals the
 * Submit button when it finishes. Submitting re-checks the server and then runs
 * SubmitLoginRequest, which validates the user, loads user data and redirects home. The QR path
 * builds a scanner whose result writes the API URL and company key into Models.Shared.Instance and
 * then runs CheckServerStatus_ScanedAPI. Each server-check method shows a Retry/Cancel alert on
 * failure, and Retry calls the same method again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ELBEREN.Themes;
using ELBEREN.ViewModels;
using ELBEREN.Utilities;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using CommonServiceLocator;
using ELBEREN.Contracts;
using ELBEREN.Models;

namespace ELBEREN.Views
{
    /// <summary>
    /// This is the Login page.
    /// <para>Let's see the basic Methods in this page</para>
    /// <para><see cref="InitializeComponent"/> - The InitializeComponent method is what gets called to set up 
    /// your screen's data-bindings and bind up all the native controls inside your app.</para>
    /// <para><see cref="BindingContext"/> - The BindingContext is the object that the bindings use to pull all the data from.
    /// If you set the BindingContext of the page to something, 
    /// the computer will look at the object you set as the BindingContext to look for values.</para>
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        #region Fields.

        /// <summary>
        /// Resolved from the service locator and also set as the BindingContext, so the XAML
        /// bindings and this code share the same busy, error and Submit-visibility state.
        /// </summary>
        private readonly LoginViewModel ViewModel;

        /// <summary>
        /// Used only to check the scanned API URL for version compatibility.
        /// </summary>
        public AdminResourceViewModel AdminViewModel; 
        /// <summary>
        /// Stays null until InitializeScanner runs with camera permission granted.
        /// </summary>
        private ZXingScannerView zxing;
        private ZXingDefaultOverlay overlay;

        #endregion

        #region Constructor.

        /// <summary>
        /// Initializes a new instance of the <see cref="Login"/> class.
        /// </summary>
        public Login()
        {
            // Must run first, because every named control used below is created by the XAML
            // loader.
            InitializeComponent();
            // The Pan soft-input mode is set on the Android application as a whole, not only on
            // this page, so the window pans rather than resizes when the keyboard opens.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
            userName.Focused += userNameEntry_Focused;
            password.Focused += passwordEntry_Focused;
            userName.Unfocused += UsernameEntry_Unfocused;
            password.Unfocused += PasswordEntry_Unfocused;
            ViewModel = ServiceLocator.Current.GetInstance<LoginViewModel>();
            AdminViewModel = ServiceLocator.Current.GetInstance<AdminResourceViewModel>();
            // Completed on the username entry moves focus to the password entry, and Completed on
            // the password entry moves it to Submit.
            userName.Completed += (sender, e) => { password.Focus(); };
            password.Completed += (sender, e) => { Submit.Focus(); };
            Submit.Clicked += new SingleClick(Submit_Clicked).Click;
            // Submit starts hidden; CheckServerStatus sets IsVisibleSubmit back to true once the
            // server check ends.
            ViewModel.IsVisibleSubmit = false;
            var registerpassword = new TapGestureRecognizer();
            registerpassword.Tapped += new SingleClick(RegisterPassword_Clicked).Click;
            lblRegisterPassword.GestureRecognizers.Add(registerpassword);
            BindingContext = ViewModel;
            // If the token-generation error flag is set, the QR scan button is shown. Otherwise
            // the scan layout is hidden, Submit is widened to 250 and the stack becomes vertical.
            // SubmitLoginRequest repeats this choice after a failed login.
            if (Models.Shared.Instance.IsTokenGenerationError)
            {
                ScanQRCode.IsVisible = true;
            }
            else
            {
                ScanLayout.IsVisible = false;
                Submit.WidthRequest = 250;
                loginStack.Orientation = StackOrientation.Vertical;
            }
            // The check is started without being awaited, so the constructor returns at once while
            // the server call runs on a pool thread.
            Task.Run(() => CheckServerStatus());
        }

        #endregion

        #region Event Handlers.
        private async void Submit_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoginViewModel loginModel = BindingContext as LoginViewModel;
                // The old error is cleared first, so a message is only shown again if this attempt
                // fails. Text that is null, empty or only spaces counts as missing.
                loginModel.ErrorMessage = "";
                if (!string.IsNullOrWhiteSpace(userName.Text) && !string.IsNullOrWhiteSpace(password.Text))
                {
                    await CheckServerStatusLogin();
                }
                else
                {
                    loginModel.ErrorMessage = MessageConstants.Login_ValidUserNameAndPassword;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        private void ForgotPassword_Clicked(object sender, EventArgs e)
        {
            // MainPage is replaced outright rather than pushed, so no navigation stack leads back
            // to this page.
            Application.Current.MainPage = new ForgotPassword();
        }
        private void RegisterPassword_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new RegisterPassword();
        }

        private void UpdateBarcode_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The scanner is only built and the scan layout shown when the permission callback
                // reports success. Otherwise the scan layout stays hidden and the login form is
                // left as it is.
                DependencyService.Get<IPermissionHelper>().GetDevicePermissions((res) =>
                {
                    if (res)
                    {
                        InitializeScanner();
                        zxing.IsAnalyzing = true;
                        zxing.IsScanning = true;
                        // The scan button is disabled while scanning. The scan result handler and
                        // Back_Clicked enable it again.
                        ScanQRCode.IsEnabled = false;
                        LoginPageLayout.IsVisible = false;
                        ScancodeLayout.IsVisible = true;
                        if(Device.RuntimePlatform== "iOS")
                        {
                            Back.Margin = 5;
                        }
                    }
                    else
                    {
                        ScancodeLayout.IsVisible = false;
                    }
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Calls the view model's server check with an empty string. On the UI thread it hides the
        /// status label and shows Submit if the server answers. If not, it offers Retry, which
        /// calls this method again, or Cancel, which shows Submit anyway.
        /// </summary>
        public async Task CheckServerStatus()
        {
            ViewModel.IsBusy = true;
            try
            {
                bool serverStatus = await ViewModel.CheckServerStatus(string.Empty);

                // BeginInvokeOnMainThread only queues the lambda. The lines after the try block
                // therefore clear IsBusy and show Submit without waiting for the alert or a retry.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (serverStatus)
                    {
                        ViewModel.IsBusy = false;
                        ViewModel.IsVisibleSubmit = true;
                        lblServerStatus.IsVisible = false;
                    }
                    else
                    {
                        bool rst = await Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLConnectionFailed, MessageConstants.Alert_Retry, MessageConstants.Alert_Cancel);
                        if (rst)
                        {
                            await CheckServerStatus();
                        }
                        else
                        {
                            ViewModel.IsBusy = false;
                            ViewModel.IsVisibleSubmit = true;
                            lblServerStatus.IsVisible = false;
                        }
                    }
                });

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            ViewModel.IsBusy = false;
            ViewModel.IsVisibleSubmit = true;
        }

        /// <summary>
        /// Follows the same pattern as CheckServerStatus, but when the server answers it goes on to
        /// SubmitLoginRequest.
        /// </summary>
        public async Task CheckServerStatusLogin()
        {
            ViewModel.IsBusy = true;
            try
            {
                bool serverStatus = await ViewModel.CheckServerStatus(string.Empty);

                // Unlike CheckServerStatus, this awaits the UI-thread work, so the closing IsBusy
                // and IsVisibleSubmit lines run only after the login attempt, or the alert and any
                // retry, has finished.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    if (serverStatus)
                    {
                        await SubmitLoginRequest();
                    }
                    else
                    {
                        // Busy is cleared before the alert so the busy indicator does not sit over
                        // the dialog.
                        ViewModel.IsBusy = false;
                        bool rst = await Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLConnectionFailed, MessageConstants.Alert_Retry, MessageConstants.Alert_Cancel);

                        if (rst)
                            await CheckServerStatusLogin();
                        else
                        {
                            ViewModel.IsBusy = false;
                            ViewModel.IsVisibleSubmit = true;
                            lblServerStatus.IsVisible = false;
                        }
                    }
                });

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            ViewModel.IsBusy = false;
            ViewModel.IsVisibleSubmit = true;
        }

        /// <summary>
        /// Runs after a QR scan. It checks that the scanned URL is absolute, then checks that the
        /// server answers, loads the web app version and checks API compatibility. If all of that
        /// succeeds, it loads mobile settings and booking item statuses. Each early return clears
        /// IsBusy itself, because a return inside try skips the final line.
        /// </summary>
        public async Task CheckServerStatus_ScanedAPI()
        {
            ViewModel.IsBusy = true;
            try
            {
                Uri uriResult;
                if (!Uri.TryCreate(Models.Shared.Instance.ApiUrl, UriKind.Absolute, out uriResult) || uriResult == null || string.IsNullOrWhiteSpace(uriResult.AbsoluteUri))
                {
                    await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLNotValid, MessageConstants.Alert_Ok);
                    ViewModel.IsBusy = false;
                    return;
                }
                bool serverStatus = await ViewModel.CheckServerStatus(string.Empty);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (serverStatus)
                    {
                        // Cached app settings are dropped so that settings come from the newly
                        // scanned server.
                        Shared.Instance.AppSettingsList = null;
                        bool isVersionLoaded = await ViewModel.GetWebAppVersion(Models.Shared.Instance.ApiUrl);
                        if (!isVersionLoaded)
                        {
                            ViewModel.IsBusy = false;
                            return;
                        }

                        Models.Version apiCompatibilityResult = await AdminViewModel.ValidateApiBaseUrlAndCompatibility(uriResult.AbsoluteUri);
                        // A null result, or a compatible one, falls straight through to loading
                        // settings. Only an explicit incompatible result is handled here.
                        if (apiCompatibilityResult != null && apiCompatibilityResult.IsCompatible == false)
                        {
                            // When the API is incompatible, a non-empty temporary company key is
                            // copied back into CompanyKey before the user is told.
                            if (!string.IsNullOrEmpty(Models.Shared.Instance.TempCurrentCompanyKey))
                            {
                                Models.Shared.Instance.CompanyKey = Models.Shared.Instance.TempCurrentCompanyKey;
                            }
                            // If configuration is not allowed, the message is shown and the flow
                            // stops. If it is allowed, the user can answer Yes to load settings
                            // anyway or No to stop.
                            if (!apiCompatibilityResult.AllowApiConfiguration)
                            {
                                await DisplayAlert(MessageConstants.Alert_Heading, apiCompatibilityResult.Message, MessageConstants.Alert_Ok);
                                ViewModel.IsBusy = false;
                                return;
                            }
                            else
                            {
                                bool _Contiue = await DisplayAlert(MessageConstants.Alert_Heading, apiCompatibilityResult.Message + System.Environment.NewLine + MessageConstants.Common_Continue, GeneralConstants.YES, GeneralConstants.NO);
                                if (!_Contiue)
                                {
                                    ViewModel.IsBusy = false;
                                    return;
                                }
                            }
                        }


                        await ViewModel.GetMobileSettings();
                        await ViewModel.GetBookingItemStatus();
                        // The instance is not stored, so only what its constructor does takes
                        // effect.
                        new ELBEREN.Themes.Default();
                    }
                    else
                    {
                        ViewModel.IsBusy = false;
                        bool rst = await Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLConnectionFailed, MessageConstants.Alert_Retry, MessageConstants.Alert_Cancel);
                        if (rst)
                        {
                            await CheckServerStatus_ScanedAPI();
                        }
                        else
                        {
                            ViewModel.IsBusy = false;
                            // On Cancel, this branch shows the Submit control directly instead of
                            // going through IsVisibleSubmit.
                            Submit.IsVisible = true;
                            lblServerStatus.IsVisible = false;
                        }
                    }
                });

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// Called from CheckServerStatusLogin on the UI thread. Success runs culture setup,
        /// optional credential storage, the data loads, the redirect and a session restart, in that
        /// order. Failure sets the error message and refreshes the scan-button layout.
        /// </summary>
        public async Task SubmitLoginRequest()
        {
            try
            {
                LoginViewModel loginModel = BindingContext as LoginViewModel;
                // With Remember Me off, saved credentials are cleared before validation, so they
                // are removed even if this login fails. Each Preferences entry is removed only
                // when the matching Properties key exists.
                if (!loginModel.RememberMe)
                {
                    if (App.Current.Properties.ContainsKey("username"))
                    {
                        App.Current.Properties.Remove("username");
                        Xamarin.Essentials.Preferences.Remove("username");
                    }
                    if (App.Current.Properties.ContainsKey("password"))
                    {
                        App.Current.Properties.Remove("password");
                        Xamarin.Essentials.Preferences.Remove("password");
                    }
                }
                // Credentials are saved to both Properties and Preferences only after validation
                // succeeds. This keeps a failed attempt from replacing stored values.
                if (await ViewModel.ValidateUser())
                {
                    Translator.SetUserCulture();
                    if (loginModel.RememberMe)
                    {
                        App.Current.Properties["username"] = userName.Text;
                        App.Current.Properties["password"] = password.Text;
                        Xamarin.Essentials.Preferences.Set("username", userName.Text);
                        Xamarin.Essentials.Preferences.Set("password", password.Text);
                    }
                    await ViewModel.GetUserRoles();
                    await ViewModel.GettingTranslatedText();
                    await ViewModel.GetMobileSettings();
                    await ViewModel.GetBookingItemStatus();
                    // The redirect happens before the session is ended and started again, so the
                    // new session begins as the home page opens.
                    PageHelper.RedirectToHome();
                    SessionManager.Instance.EndSession();
                    SessionManager.Instance.StartSession();
                    ViewModel.IsBusy = false;
                }
                else
                {
                    ViewModel.IsBusy = false;
                    loginModel.ErrorMessage = MessageConstants.Login_ValidUserNameAndPassword;
                    // The validation call may have changed the token-generation error flag, so the
                    // layout choice from the constructor is applied again on the UI thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (Models.Shared.Instance.IsTokenGenerationError)
                        {
                            ScanQRCode.IsVisible = true;
                        }
                        else
                        {
                            ScanLayout.IsVisible = false;
                            Submit.WidthRequest = 250;
                            loginStack.Orientation = StackOrientation.Vertical;
                        }
                    });
                }
            }
            catch (Exception e)
            {
                ViewModel.IsBusy = false;
                Crashes.TrackError(e);
            }
        }

        public void InitializeScanner()
        {
            try
            {
                // Both a camera and photo support are required. The alert is not awaited, so the
                // method returns while the dialog is still open.
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    DisplayAlert(MessageConstants.Photo_NoCamera_Header, MessageConstants.Photo_NoCamera_Message, MessageConstants.Alert_Ok);
                    return;
                }
                DependencyService.Get<IPermissionHelper>().GetDevicePermissions((res) =>
                {
                    if (res)
                    {

                        // A new scanner view and overlay are created on each granted call and
                        // appended to cameraSection.
                        zxing = new ZXingScannerView()
                        {

                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HeightRequest = 700,
                            WidthRequest = 700
                        };

                        this.overlay = new ZXingDefaultOverlay
                        {
                            TopText = MessageConstants.Barcode_HoldPhone,
                            BottomText = MessageConstants.Barcode_AutoScan,
                        };

                        zxing.OnScanResult += (result) =>
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            string apiUrl = result.ToString();
                            if (!string.IsNullOrEmpty(apiUrl))
                            {
                                if (apiUrl.Contains(','))
                                {
                                    string[] apiurl_compkey = apiUrl.Split(',');
                                    Models.Shared.Instance.ApiUrl = apiurl_compkey[0];
                                    Models.Shared.Instance.CompanyKey = apiurl_compkey[1];
                                }
                                else
                                {
                                    Models.Shared.Instance.ApiUrl = apiUrl;
                                    Models.Shared.Instance.CompanyKey = "";
                                }
                                // The scanner is stopped and the login form is reset: the fields
                                // are emptied and Remember Me is cleared.
                                ScancodeLayout.IsVisible = false;
                                ScanQRCode.IsEnabled = true;
                                LoginPageLayout.IsVisible = true;
                                zxing.IsScanning = false;
                                zxing.IsAnalyzing = false;
                                userName.Text = "";
                                password.Text = "";
                                rememberme.Checked = false;
                                // The stored token and its expiry are removed before the newly
                                // scanned server is checked, so none of them carries over to it.
                                if (Application.Current.Properties.ContainsKey("token"))
                                {
                                    Application.Current.Properties.Remove("token");
                                }
                                if (Application.Current.Properties.ContainsKey("expireat"))
                                {
                                    Application.Current.Properties.Remove("expireat");
                                }
                                await CheckServerStatus_ScanedAPI();
                            }
                            else
                            {
                                // An empty scan result shows an error, stops the scanner and
                                // brings back the login form without changing the stored URL or
                                // key.
                                await DisplayAlert(MessageConstants.Error_Heading, GeneralConstants.IncorrectCompanyKeyTokenErrMsgText, MessageConstants.Alert_Ok);
                                ScancodeLayout.IsVisible = false;
                                ScanQRCode.IsEnabled = true;
                                LoginPageLayout.IsVisible = true;
                                zxing.IsScanning = false;
                                zxing.IsAnalyzing = false;
                            }
                        });
                        this.cameraSection.Children.Add(zxing);
                        this.cameraSection.Children.Add(this.overlay);
                    }
                });

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        private void userNameEntry_Focused(object sender, FocusEventArgs e)
        {
            // Focusing either entry slides the grid up by 220 units over 300 ms. The animation is
            // not awaited.
            this.grd.TranslateTo(0, -220, 300, Easing.SinInOut);
        }
        private void passwordEntry_Focused(object sender, FocusEventArgs e)
        {
            this.grd.TranslateTo(0, -220, 300, Easing.SinInOut);
        }
        private void UsernameEntry_Unfocused(object sender, FocusEventArgs e)
        {
            // Losing focus on either entry slides the grid back to its original position over the
            // same 300 ms.
            this.grd.TranslateTo(0, 0, 300, Easing.SinInOut);
        }
        private void PasswordEntry_Unfocused(object sender, FocusEventArgs e)
        {
            this.grd.TranslateTo(0, 0, 300, Easing.SinInOut);
        }
        private void Back_Clicked(object sender, EventArgs e)
        {
            // Brings the login form back and re-enables the scan button. The scanner's IsScanning
            // and IsAnalyzing flags are not changed here.
            ScancodeLayout.IsVisible = false;
            LoginPageLayout.IsVisible = true;
            ScanQRCode.IsEnabled = true;
        }
        #endregion
    }
}
