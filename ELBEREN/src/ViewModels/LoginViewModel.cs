/*
 * View model for the login screen. It exposes caption strings from GeneralConstants, prefills
 * saved credentials, and decides from the server version whether the register and forgot-password
 * buttons show. It also wraps the account API calls made through the injected IApiHelper, each of
 * which catches exceptions, reports them to Crashes and returns false or a default object.
 * ValidateUser stores the authenticated user in Shared.Instance and loads that user's time zone;
 * GetUserRoles and GettingTranslatedText read Shared.Instance.User, so they depend on a successful
 * login first. The logo and background colour come from Application.Current.Properties whenever
 * values are stored there.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Common.Mobile;
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using Version = ELBEREN.Models.Version;
using Xamarin.Essentials;
using System.Diagnostics;

namespace ELBEREN.ViewModels
{
    /// <summary>
    /// Login view model.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        #region InitialiseVariable
        /// <summary>
        /// Platform implementation resolved through DependencyService in the constructor; it backs
        /// AppVersion, AppVersionName and AppBuildNo.
        /// </summary>
        private IAppVersion _appVersion;
        public const int MaxTextLength = 50;
        /// <summary>
        /// Fallback logo URL, used only when Application.Current.Properties holds no non-empty
        /// ClientLogoUrl.
        /// </summary>
        private string _clientLogoUrl = "";
        public string UsernameText
        {
            get
            {
                return GeneralConstants.USERNAME;
            }
        }

        public string PasswordText
        {
            get
            {
                return GeneralConstants.PASSWORD;
            }
        }

        public string RememberMeText
        {
            get
            {
                return GeneralConstants.REMEMBER_ME;
            }
        }

        public string RegisterText
        {
            get
            {
                return GeneralConstants.REGISTER;
            }
        }

        public string LoginText
        {
            get
            {
                return GeneralConstants.CAP_LOGIN;
            }
        }

        public string ForgotPasswordText
        {
            get
            {
                return GeneralConstants.FORGOTPASSWORD;
            }
        }

        public string ResetPasswordText
        {
            get
            {
                return GeneralConstants.CAP_RESETPASSWORD;
            }
        }
        public string CAP_ForgotPasswordText
        {
            get
            {
                return GeneralConstants.CAP_FORGOTPASSWORD;
            }
        }

        public string AuthWithServerText
        {
            get
            {
                return GeneralConstants.AUTH_WITH_SERVER;
            }
        }

        public string CapRegisterText
        {
            get
            {
                return GeneralConstants.CAP_REGISTER;
            }
        }

        public string EmailAddressText
        {
            get
            {
                return GeneralConstants.EMAIL_ADDRESS;
            }
        }

        public string ConfirmPasswordText
        {
            get
            {
                return GeneralConstants.CONFIRM_PASSWORD;
            }
        }

        public string RegisterAgainText
        {
            get
            {
                return GeneralConstants.REGISTER_AGAIN;
            }
        }

        public string SubmitText
        {
            get
            {
                return GeneralConstants.CAP_SUBMIT;
            }
        }

        public string VerificationCodeText
        {
            get
            {
                return GeneralConstants.VERIFICATION_CODE;
            }
        }
        public string ScanAPIText
        {
            get
            {
                return GeneralConstants.ScanAPI.ToUpper();
            }
        }
        #endregion

        #region setGetVariables
        public string UserName { get; set; }
        public string Password { get; set; }

        public string EmailId { get; set; }

        public Guid VerificationKey { get; set; }

        public string ClientLogoUrl
        {
            get
            {
                // A non-empty value stored under ClientLogoUrl in Application.Current.Properties
                // wins whenever it exists; HomeViewModel writes that key during logout. The setter
                // changes only the fallback field, so setting it has no visible effect while the
                // stored key is present.
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("ClientLogoUrl") && !string.IsNullOrEmpty(Xamarin.Forms.Application.Current.Properties["ClientLogoUrl"].ToString()))
                {
                    return Xamarin.Forms.Application.Current.Properties["ClientLogoUrl"].ToString();
                }

                return _clientLogoUrl;
            }
            set
            {
                _clientLogoUrl = value;
                OnPropertyChanged(nameof(ClientLogoUrl));
            }
        }

        private bool _setScanAPIbtn;
        public bool SetScanAPIbtn
        {
            get
            {
                // Every read reflects Shared.Instance.IsTokenGenerationError. The setter stores a
                // field and raises PropertyChanged, which makes bindings re-read the shared flag.
                return Shared.Instance.IsTokenGenerationError;
            }
            set
            {
                _setScanAPIbtn = value;
                OnPropertyChanged(nameof(SetScanAPIbtn)); ;
            }
        }

        /// <summary>
        /// Default colour, returned when no non-empty ClientBackGroundColor is stored in
        /// Application.Current.Properties.
        /// </summary>
        private string _backGroundColor = "#fff";

        public string BackGroundColor
        {
            get
            {
                // Same precedence as ClientLogoUrl: a stored non-empty value overrides the field,
                // and the setter changes only the fallback.
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("ClientBackGroundColor") &&
                    !string.IsNullOrEmpty(Xamarin.Forms.Application.Current.Properties["ClientBackGroundColor"].ToString()))
                {
                    return Xamarin.Forms.Application.Current.Properties["ClientBackGroundColor"].ToString();
                }

                return _backGroundColor;
            }
            set
            {
                _backGroundColor = value;
                OnPropertyChanged(nameof(BackGroundColor));
            }
        }

        private bool _rememberMe;
        public bool RememberMe
        {
            get
            {
                return _rememberMe;
            }
            set
            {
                _rememberMe = value;
                OnPropertyChanged(nameof(RememberMe));
            }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public string AppVersion
        {
            get
            {
                // Each of these three version properties asks the IAppVersion implementation anew
                // on every read; AppVersionName is also sent to the server by
                // ValidateApiBaseUrlAndCompatibility.
                return _appVersion.GetVersion();
            }
        }
        public string AppVersionName
        {
            get
            {
                return _appVersion.GetVersionName();
            }
        }

        public string AppBuildNo
        {
            get
            {
                return _appVersion.GetBuild();
            }
        }
        private bool isVisibleSubmit;
        public bool IsVisibleSubmit
        {
            get
            {
                return isVisibleSubmit;
            }
            set
            {
                isVisibleSubmit = value;
                OnPropertyChanged(nameof(IsVisibleSubmit));
            }
        }


        /// <summary>
        /// Stays false unless the constructor's server-version check sets it; nothing else in this
        /// class changes it.
        /// </summary>
        private bool _isRegisterForgetPasswordButtonVisible;
        public bool IsRegisterForgetPasswordButtonVisible
        {
            get
            {
                return _isRegisterForgetPasswordButtonVisible;
            }
            set
            {
                _isRegisterForgetPasswordButtonVisible = value;
                OnPropertyChanged(nameof(IsRegisterForgetPasswordButtonVisible));
            }
        }



        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ELBEREN.ViewModels.LoginViewModel"/> class.
        /// </summary>
        /// <param name="apiHelper">API helper.</param>
        public LoginViewModel(IApiHelper apiHelper)
        {
            _client = apiHelper;
            _appVersion = Xamarin.Forms.DependencyService.Get<IAppVersion>();

            // These blanks are overwritten below when saved credentials exist, because the
            // stored-credential checks run afterwards.
            if (Debugger.IsAttached)
            {
                UserName = "";
                Password = "";
            }
            // Credentials come from Application.Current.Properties when both keys are present
            // there, otherwise from Xamarin.Essentials Preferences when both keys are present
            // there; finding them in either store turns RememberMe on. A store holding only one of
            // the two keys is skipped.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("username")
                && Xamarin.Forms.Application.Current.Properties.ContainsKey("password"))
            {
                UserName = Xamarin.Forms.Application.Current.Properties["username"].ToString();
                Password = Xamarin.Forms.Application.Current.Properties["password"].ToString();
                RememberMe = true;
            }
            else
            {
                if (Preferences.ContainsKey("username")
                    && Preferences.ContainsKey("password"))
                {
                    UserName = Preferences.Get("username", string.Empty);
                    Password = Preferences.Get("password", string.Empty);
                    RememberMe = true;
                }
            }
            // When WebAppVersion is blank, the visibility flag keeps its default of false, which
            // hides the register and forgot-password buttons.
            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                // System.Version compares component by component as numbers, so for example 8.10.0
                // counts as greater than 8.4.20 even though it sorts lower as text.
                System.Version webAppVersion = new System.Version(Shared.Instance.WebAppVersion);
                System.Version registerOptionsMinVersion = new System.Version(GeneralConstants.AppVersion_V8420);

                //for >= v8.4.20
                if (webAppVersion >= registerOptionsMinVersion)
                {
                    //hide 'REGISTER' and 'FORGOT PASSWORD' Button
                    if (!Shared.Instance.IsRegisterForgetPasswordButtonEnable)
                    {
                        IsRegisterForgetPasswordButtonVisible = false;
                    }
                    else
                    {
                        IsRegisterForgetPasswordButtonVisible = true;
                    }
                }
                else
                {
                    // Servers older than the minimum version always show both buttons, whatever
                    // IsRegisterForgetPasswordButtonEnable says.
                    IsRegisterForgetPasswordButtonVisible = true;
                }
            }
        }

        #region ServerCall
        /// <summary>
        /// Validates the user.
        /// </summary>
        /// <returns>The user.</returns>
        public async Task<bool> ValidateUser()
        {
            // Returns false both when the server rejects the credentials and when anything in the
            // try block throws; exceptions are only reported.
            IsBusy = true;
            bool IsValidUser = false;
            try
            {
                // The password passes through Cryptography.Encrypt together with
                // Shared.Instance.WebAppVersion parsed as a System.Version, so that shared value
                // must already hold a valid version string. A parse failure throws inside the try
                // and yields false.
                User user = await _client.PostJsonAsync<UserLogin, User>("/api/Account/Login", new UserLogin
                {
                    Username = UserName,
                    Password = Cryptography.Encrypt(Password, new System.Version(Shared.Instance.WebAppVersion)),
                    CheckForAD = false
                }, UserName, true).ConfigureAwait(false);

                if (user != null && user.IsAuthenticated)
                {
                    // The user is stored before GetUserTimeZone runs because that call reads
                    // Shared.Instance.User.PrimaryPropertyId. Its result is ignored, so a
                    // time-zone failure does not fail the login.
                    Shared.Instance.User = user;
                    var isTimeZoneLoaded = await GetUserTimeZone();
                    IsValidUser = true;
                }
                else
                {
                    IsValidUser = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return IsValidUser;
        }

        /// <summary>
        /// Fors the got password.
        /// </summary>
        /// <returns>The got password.</returns>
        /// <param name="emailId">Email identifier.</param>
        public async Task<ForgotPassword> ForgotPassword(string emailId, string username)
        {
            IsBusy = true;
            // If the request throws, this default instance is returned unchanged, so the caller
            // gets an empty ForgotPassword object instead of an exception.
            ForgotPassword response = new ForgotPassword();
            try
            {
                response = await _client.PostJsonAsync<object, ForgotPassword>("/api/Account/ForgotPassword", new
                {
                    EmailAddress = emailId,
                    Username = username,
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            return response;
        }

        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <returns>The password.</returns>
        /// <param name="VerificationKey">Verification key.</param>
        /// <param name="Password">Password.</param>
        public async Task<ResetPassword> ResetPassword(string VerificationKey, string Password)
        {
            IsBusy = true;
            ResetPassword response = new ResetPassword();
            try
            {
                // The new password is encrypted the same way as at login, keyed to
                // Shared.Instance.WebAppVersion, while the verification key is sent exactly as
                // given.
                response = await _client.PostJsonAsync<object, ResetPassword>("/api/Account/ResetPassword", new
                {
                    Password = Cryptography.Encrypt(Password, new System.Version(Shared.Instance.WebAppVersion)),
                    VerificationKey = VerificationKey,
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            return response;
        }

        /// <summary>
        /// Checks the server status.
        /// </summary>
        /// <returns>The server status.</returns>
        public async Task<bool> CheckServerStatus(string BaseURL)
        {
            bool isAvailable = false;
            try
            {
                // Any exception from the status check is reported and treated as the server being
                // unavailable.
                isAvailable = await _client.CheckServerStatus(BaseURL).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return isAvailable;
        }

        //GET USER ROLES
        /// <summary>
        /// Users the roles.
        /// </summary>
        /// <returns>The roles.</returns>
        public async Task<bool> GetUserRoles()
        {
            try
            {
                // Needs Shared.Instance.User from a successful ValidateUser; if User is null, the
                // property reads throw inside the try and the method returns false.
                List<RoleUserGroup> roleUserGroup = await _client.PostJsonAsync<RoleUserGroupInput, List<RoleUserGroup>>("/api/RoleUserGroup", new RoleUserGroupInput
                {
                    RoleId = Shared.Instance.User.RoleId,
                    PropertyId = Shared.Instance.User.PrimaryPropertyId,
                }).ConfigureAwait(false);

                if (roleUserGroup != null)
                {
                    if (roleUserGroup != null)
                    {
                        // Flattens the functionality lists of every returned role group into one
                        // sequence, so a permission granted through any group counts. Each flag
                        // below is true when any entry's FunctionalityId equals its fixed id, with
                        // both sides lower-cased so letter case does not matter.
                        IEnumerable<FunctionalityUserGroup> functionalityUserGroupIEnum = roleUserGroup.SelectMany(s => s.FunctionalityUserGroupList);

                        //Book Button
                        Shared.Instance.User.CanBook = functionalityUserGroupIEnum.Any(s => s.FunctionalityId.ToLower() == "0809fd93-a06f-4002-885d-35295dbea98a".ToLower());
                        //Cancel Button
                        Shared.Instance.User.CanCancel = functionalityUserGroupIEnum.Any(s => s.FunctionalityId.ToLower() == "e62c46f3-e1c7-43a0-a88d-31935a1641f8".ToLower());
                        //Book Addon
                        Shared.Instance.User.CanBookAddon = functionalityUserGroupIEnum.Any(s => s.FunctionalityId.ToLower() == "c8af34be-e535-42dc-a3e9-2ed10a2acbe1".ToLower());
                        //Override Cutoff
                        Shared.Instance.User.CanOverrideCutoff = functionalityUserGroupIEnum.Any(s => s.FunctionalityId.ToLower() == "7e68f1f6-327b-4b91-801a-a02b644d8242".ToLower());
                        //Override Current Day
                        Shared.Instance.User.CanOverrideCurrentDay = functionalityUserGroupIEnum.Any(s => s.FunctionalityId.ToLower() == "fd80a32e-56fc-4cb8-ac65-0745959eb695".ToLower());
                        //Override Future Booking
                        Shared.Instance.User.CanOverrideFutureBooking = functionalityUserGroupIEnum.Any(s => s.FunctionalityId.ToLower() == "f8bc9009-ecb8-4422-a6b5-861e4609475d".ToLower());
                        //IsAdmin
                        Shared.Instance.User.IsAdmin = functionalityUserGroupIEnum.Any(s => s.FunctionalityId.ToLower() == "ca534f78-1289-4908-9093-bae433f3043c".ToLower());

                        // Unlike the flags around it, this one is stored on Shared.Instance itself
                        // rather than on Shared.Instance.User.
                        Shared.Instance.RequestAuthFunctionalityId = functionalityUserGroupIEnum.Any(s => s.FunctionalityId.ToLower() == "451EA66F-37F4-4A8E-B542-2B5A8C9CEC5A".ToLower());
                            
                        //Override Cancel Booking 
                        Shared.Instance.User.CanOverrideCancelBooking = functionalityUserGroupIEnum.Any(s => s.FunctionalityId.ToLower() == "1C296959-FBEE-4CB6-A837-9005B7E4008C".ToLower());
                    }
                }
                else
                {
                    // A null response returns false without touching any permission flag. An empty
                    // list instead sets every flag to false and returns true.
                    return false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
            return true;
        }

        //Primary Property TIMEZONE
        /// <summary>
        /// Users the time zone.
        /// </summary>
        /// <returns>The time zone.</returns>
        public async Task<bool> GetUserTimeZone()
        {
            try
            {
                // Looks up the user's primary property. Only the first element of the returned
                // list is used, and a null or empty list leaves every time setting unchanged.
                List<PrimaryPropertyDetails> primaryPropertyDetails = await _client.GetJsonAsync<List<PrimaryPropertyDetails>>(string.Format("/api/PropertyInfo/" + Shared.Instance.User.PrimaryPropertyId)).ConfigureAwait(false);
                if (primaryPropertyDetails != null)
                {
                    if (primaryPropertyDetails != null && primaryPropertyDetails.Count > 0)
                    {
                        // TimeDisplay true selects 12-hour display, so Is24HourFormat becomes
                        // false; TimeDisplay false selects 24-hour display.
                        if (primaryPropertyDetails[0].TimeDisplay == true)//12 hrs
                        {
                            Shared.Instance.Is24HourFormat = false;
                        }
                        else if (primaryPropertyDetails[0].TimeDisplay == false)//24 hrs
                        {
                            Shared.Instance.Is24HourFormat = true;
                        }

                        // The GMT offset is stored as text and handed to the platform
                        // IDeviceInfoService.GetLocalTime, whose Item1 goes to
                        // UserSpecificDateTime and Item2 to UserSpecificTimeZoneInfo. GetLocalTime
                        // is called twice, each time with a freshly read DateTime.UtcNow.
                        Shared.Instance.UserSpecificTimeZone = primaryPropertyDetails[0].TimeZoneGMT.ToString();
                        Shared.Instance.UserSpecificDateTime = Xamarin.Forms.DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                        Shared.Instance.UserSpecificTimeZoneInfo = Xamarin.Forms.DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item2;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Returns true on every path, including after a reported exception.
            return true;
        }

        /// <summary>
        /// Registers the password.
        /// </summary>
        /// <returns>The password.</returns>
        /// <param name="emailId">Email identifier.</param>
        /// <param name="passWord">Pass word.</param>
        public async Task<RegisterPassword> RegisterPassword(string emailId, string passWord)
        {
            IsBusy = true;
            RegisterPassword response = new RegisterPassword();
            try
            {
                // The password is encrypted with the WebAppVersion-based Cryptography.Encrypt, as
                // in ValidateUser; a failed request returns the default RegisterPassword built
                // above.
                response = await _client.PostJsonAsync<object, RegisterPassword>("/api/Account/RegisterPassword", new
                {
                    emailAddress = emailId,
                    password = Cryptography.Encrypt(passWord, new System.Version(Shared.Instance.WebAppVersion))
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            return response;
        }

        /// <summary>
        /// Verifies the email.
        /// </summary>
        /// <returns>The email.</returns>
        /// <param name="verificationKey">Verification key.</param>
        public async Task<EmailVerify> VerifyEmail(string verificationKey)
        {
            IsBusy = true;
            EmailVerify response = new EmailVerify();
            try
            {
                // A failed request returns the default EmailVerify constructed above rather than
                // throwing.
                response = await _client.PostJsonAsync<object, EmailVerify>("/api/Account/VerifyEmail/", new
                {
                    VerificationKey = verificationKey
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            return response;
        }


        //Validate Api reponse
        public async Task<Version> ValidateApiBaseUrlAndCompatibility(string baseURL)
        {
            IsBusy = true;
            Version versionResponse = new Version();
            try
            {
                // Passes the base URL under test, a fixed client identifier and this app's version
                // name to IApiHelper.ValidateApiBaseUrlAndCompatibility. On failure, the empty
                // Version constructed above is returned.
                versionResponse = await _client.ValidateApiBaseUrlAndCompatibility(baseURL, "RendezvousMobile", AppVersionName).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            return versionResponse;
        }


        //GETTING Translation from server 
        public async Task<List<HomePageTiles>> GettingTranslatedText()
        {
            IsBusy = true;
            List<HomePageTiles> response = new List<HomePageTiles>();

            // The request is built outside the try block, so Shared.Instance.User must be set
            // before this call, or the exception reaches the caller. A null LanguagePreference
            // falls back to en, while an empty string is sent as is.
            HomePageTilesRequest homePageTilesRequest = new HomePageTilesRequest
            {
                ListId = "26BEFF43-A9DD-4895-AEDC-63564E413B23",
                IsActive = true,
                Locale = Shared.Instance.User.LanguagePreference != null ? Shared.Instance.User.LanguagePreference : "en"
            };

            try
            {
                response = await _client.PostJsonAsync<object, List<HomePageTiles>>("/api/lookupitem", homePageTilesRequest).ConfigureAwait(false);
                // Shared.Instance.PageTiles is replaced only when the request completes. After an
                // exception it keeps its previous value, and the caller gets an empty list.
                ELBEREN.Models.Shared.Instance.PageTiles = response;


            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            return response;
        }
        #endregion
    }
}
