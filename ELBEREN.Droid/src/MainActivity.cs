/*
 * Hosts the Xamarin.Forms app on Android. OnCreate pins the font scale, then refuses to start on a
 * device that RootUtil reports as rooted or that isEmulator flags, closing the task after a toast.
 * Otherwise AppInitialization hooks global exception logging, initialises Forms and its plugins,
 * loads App, starts App Center and applies the managed (MDM) configuration to Shared. While the
 * activity is resumed, a broadcast receiver keeps Shared in step with configuration changes, and
 * user interaction extends the session in SessionManager.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Mobile;
using ZXing.QrCode;
using ELBEREN.Models;
using ELBEREN.Utilities;

namespace ELBEREN.Droid
{
    /// <summary>
    /// SingleTask keeps one instance in its task, so launching the app again reuses this activity
    /// instead of stacking a second one.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/nfslogo", Exported = false, MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MainTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class MainActivity : FormsAppCompatActivity
    {
        private ELBEREN.Droid.Services.RestrictionsChangedBroadcastReceiver receiver;
        private const String ENVIROMENT = "PRODUCTION";
        /// <summary>
        /// Cancels the system font-size setting so sp text renders like dp. With FontScale forced
        /// to 1, ScaledDensity equals Density: a Density of 2.75 gives a ScaledDensity of 2.75 even
        /// when the user chose larger text. The adjusted metrics are written into the base
        /// context's resources, where later layouts read them.
        /// </summary>
        private void initFontScale()
        {
            Android.Content.Res.Configuration configuration = Resources.Configuration;
            configuration.FontScale = (float)1;
            Android.Util.DisplayMetrics metrics = new Android.Util.DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(metrics);

            metrics.ScaledDensity = configuration.FontScale * metrics.Density;
            BaseContext.ApplicationContext.CreateConfigurationContext(configuration);

            BaseContext.Resources.DisplayMetrics.SetTo(metrics);
        }
        protected override void OnCreate(Bundle bundle)
        {
            // Runs before base.OnCreate so the pinned scale is in place before any Forms view is
            // inflated.
            initFontScale();
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            Rg.Plugins.Popup.Popup.Init(this);
            base.OnCreate(bundle);
            if (!ELBEREN.Droid.RootUtil.IsDeviceRooted() && !isEmulator())
            {
                 AppInitialization(bundle);
            }
            else
            {
                // The emulator test comes first, so a rooted emulator leaves through this branch.
                // FinishAffinity closes this activity and the ones below it in the task that share
                // its affinity, so no app page remains.
                if (isEmulator())
                {
                    Toast.MakeText(Android.App.Application.Context, GeneralConstants.AndroidUnAuthorisedDeviceMsg, ToastLength.Long).Show();
                    this.FinishAffinity();
                }
                else
                {
                    if (ELBEREN.Droid.RootUtil.IsDeviceRooted())
                    {
                        Toast.MakeText(Android.App.Application.Context, GeneralConstants.AndroidUnAuthorisedDeviceMsg, ToastLength.Long).Show();
                        this.FinishAffinity();
                    }
                    else
                    {
                        AppInitialization(bundle);
                    }
                }

                
            }

          

        }
        
        /// <summary>
        /// The steps are ordered. Exception hooks come first so later failures are logged, and
        /// Forms flags are set before Forms.Init reads them. Essentials and FFImageLoading are
        /// initialised before LoadApplication builds pages, and GetMDMAppConfig runs after App
        /// exists because it reads Application.Current.
        /// </summary>
        public void AppInitialization(Bundle bundle)
        {
           

            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
            CrossCurrentActivity.Current.Activity = this;

            Forms.SetFlags(new string[] { "Expander_Experimental" });
            Xamarin.Essentials.Platform.Init(this, bundle);

            Forms.Init(this, bundle);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            
            LoadApplication(new App(false));

            Microsoft.AppCenter.AppCenter.Start("{APP_CENTER_SECRET}",
                      typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
            GetMDMAppConfig();
            // Sent after GetMDMAppConfig so subscribers find Shared.MDMAppConfig_ApiUrl already
            // updated.
            MessagingCenter.Send((object)this, "ReadMDMAppConfig", "MDM_APIURL");
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected override void OnResume()
        {
            base.OnResume();

            Microsoft.AppCenter.AppCenter.Start("{APP_CENTER_SECRET}",
            typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));

            // Registered while the activity is in the foreground so restriction changes pushed at
            // run time reach RestrictionsChangedBroadcastReceiver, which copies them into Shared.
            receiver = new Services.RestrictionsChangedBroadcastReceiver();
            IntentFilter intentFilter = new IntentFilter("android.intent.action.APPLICATION_RESTRICTIONS_CHANGED");
            RegisterReceiver(receiver, intentFilter);
        }

        /// <summary>
        /// Results are passed to both Plugin.Permissions and ZXing so permission requests awaited
        /// through either library receive the user's answer.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, String[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            // Each touch, key or trackball event dispatched to this activity reaches
            // SessionManager here, so user activity is what extends the session.
            SessionManager.Instance.ExtendSession();
        }

        /// <summary>
        /// Emulator heuristic over Build properties, where one match is enough: for example a
        /// fingerprint starting with "generic", a model containing "Emulator", or a brand and
        /// device that both start with "generic".
        /// </summary>
        public static bool isEmulator()
        {
            return Build.Fingerprint.StartsWith("generic")
                             || Build.Fingerprint.StartsWith("unknown")
                             || Build.Model.Contains("google_sdk")
                             || Build.Model.Contains("Emulator")
                             || Build.Model.Contains("Android SDK built for x86")
                             || Build.Manufacturer.Contains("Genymotion")
                             || (Build.Brand.StartsWith("generic") && Build.Device.StartsWith("generic"))
                             || "google_sdk".Equals(Build.Product);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        private static async void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
            await LogUnhandledException(
                new Exception("TaskSchedulerOnUnobservedTaskException", unobservedTaskExceptionEventArgs.Exception));
        }

        /// <summary>
        /// Wraps the failure with the name of the hook that caught it. ExceptionObject need not be
        /// an Exception, and in that case the as cast leaves the wrapper with no inner exception.
        /// </summary>
        private static async void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            await LogUnhandledException(
                new Exception("CurrentDomainOnUnhandledException", unhandledExceptionEventArgs.ExceptionObject as Exception));
        }

        /// <summary>
        /// Posts a report through IApiHelper.PostExceptionAsync. The report holds the current time
        /// converted to the user's zone (also stored in Shared.UserSpecificDateTime) and
        /// exception.ToString(), which includes the wrapped inner exception, tagged with the
        /// executing assembly's full name. Any failure while converting or posting goes to App
        /// Center Crashes instead, and true is returned in both cases.
        /// </summary>
        private static async Task<bool> LogUnhandledException(Exception exception)
        {
            try
            {
               
                ELBEREN.Models.Shared.Instance.UserSpecificDateTime = DependencyService.Get<ELBEREN.Contracts.IDeviceInfoService>().GetLocalTime(System.DateTime.UtcNow, ELBEREN.Models.Shared.Instance.UserSpecificTimeZone).Item1;

                string timestamp = $"Time: {ELBEREN.Models.Shared.Instance.UserSpecificDateTime}\r\n" +
                     $"Error: Unhandled Exception\r\n" +
                     $"{exception.ToString()}";

                var st = new System.Diagnostics.StackTrace(exception);
                System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string pathmethod = "UnHandled Exception";
                string path = $"ANDROID-Mobile=>Assembly:{executingAssembly},Method:{pathmethod},";
                var isReported = await CommonServiceLocator.ServiceLocator.Current.GetInstance<ELBEREN.Services.IApiHelper>().PostExceptionAsync<bool>(path, timestamp, exception.StackTrace);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            return true;
        }
        /// <summary>
        /// Applies the managed configuration. A non-blank MDM_APIURL that differs from
        /// Shared.ApiUrl, or arrives while ApiUrl is empty, counts as a server switch: the address
        /// and saved login are cleared, the new value goes to MDMAppConfig_ApiUrl and the address
        /// page is shown. For example, ApiUrl "a" with restriction "b" resets the login, while "a"
        /// with "a" changes nothing. An exception is sent to App Center and skips the remaining
        /// steps.
        /// </summary>
        public void GetMDMAppConfig()
        {
            try
            {
                Bundle appRestrictions = ((RestrictionsManager)GetSystemService(Context.RestrictionsService)).ApplicationRestrictions;
                if (appRestrictions.ContainsKey("MDM_APIURL") && !string.IsNullOrEmpty(appRestrictions.GetString("MDM_APIURL")) && !string.IsNullOrWhiteSpace(appRestrictions.GetString("MDM_APIURL")))
                {
                    if (string.IsNullOrEmpty(Shared.Instance.ApiUrl) || Shared.Instance.ApiUrl != appRestrictions.GetString("MDM_APIURL"))
                    {
                        Shared.Instance.MDMAppConfig_ApiUrl = "";
                        Shared.Instance.ApiUrl = "";
                        // Properties holds the saved login, and removing both entries stops the
                        // old server's credentials from being reused against the new one.
                        if (Xamarin.Forms.Application.Current.Properties.ContainsKey("username"))
                        {
                            Xamarin.Forms.Application.Current.Properties.Remove("username");
                        }
                        if (Xamarin.Forms.Application.Current.Properties.ContainsKey("password"))
                        {
                            Xamarin.Forms.Application.Current.Properties.Remove("password");
                        }
                        // The login page keeps the same login in Preferences too, and reads it from there.
                        Preferences.Remove("username");
                        Preferences.Remove("password");
                        Shared.Instance.MDMAppConfig_ApiUrl = appRestrictions.GetString("MDM_APIURL");
                        // The address page takes the new address on the message sent next, so it is
                        // brought up where another page (the landing page of the old address) shows.
                        if (!(Xamarin.Forms.Application.Current.MainPage is ELBEREN.Views.UpdateApiUrl))
                            Xamarin.Forms.Application.Current.MainPage = new ELBEREN.Views.UpdateApiUrl();
                    }
                }

                // Copied whenever the key exists, even if its value is empty, regardless of the
                // address check above.
                if (appRestrictions.ContainsKey("MDM_COMPANYKEY"))
                {
                    Shared.Instance.CompanyKey = "";
                    Shared.Instance.CompanyKey = appRestrictions.GetString("MDM_COMPANYKEY");
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

    }
}
