/*
 * Startup page that decides the app's first screen. If app settings are already loaded it routes
 * at once; otherwise a background check tests connectivity, then server status, then fetches the
 * web app version and mobile settings before routing. Any failure shows a message and stops the
 * busy state, and the retry button reruns the same check. The isInternetConnected field carries
 * state between attempts, and the view model's IsBusy and AlertDisply flags are reached from the
 * XAML through BindingContext.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Models;
using ELBEREN.Themes;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using ServiceLocator = CommonServiceLocator.ServiceLocator;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetDefaultLandingPage : ContentPage
    {
        SetLandingPageModel ViewModel;
        /// <summary>
        /// Starts true so the first check runs without delay; it becomes false only when the device
        /// reports no connection, which makes the next attempt wait first.
        /// </summary>
        bool isInternetConnected = true;
        public SetDefaultLandingPage()
        {
            InitializeComponent();
            ViewModel = ServiceLocator.Current.GetInstance<SetLandingPageModel>();
            retryBtn.Clicked += new SingleClick(Retry_Clicked).Click;
            // The page opens in the loading state: busy on and alert hidden before the view model
            // is bound.
            ViewModel.IsBusy = true;
            ViewModel.AlertDisply = false;
            BindingContext = ViewModel;
            // A null settings list means settings were never fetched, so the server check runs on
            // a worker thread instead of routing now.
            if (Shared.Instance.AppSettingsList == null)
            {
               Task.Run(async () => { AlertDisplys().Wait(); });
            }
            else
            {
            SetLandingPage();
            }
        }
        /// <summary>
        /// Chooses the first screen: the single sign-on page when SAML is enabled, otherwise Login.
        /// The theme and the MainPage swap are posted to the UI thread because this can be called from
        /// a Task.Run worker.
        /// </summary>
        public async Task SetLandingPage()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() => new Default());
                if (Shared.Instance.IsSAMLEnabled)
                {
                    // The redirect URL is stored in shared state before SAML2Authentication is
                    // created.
                    Shared.Instance.SAML2URL = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_SAMLRedirectURL");
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage = new SAML2Authentication();
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The saved language is applied before Login is built, so the new page is
                        // created under that culture.
                        if (Application.Current.Properties.ContainsKey("LoggedInUserLanguage"))
                        {
                            Translator.SwitchLanguages(new System.Globalization.CultureInfo(Application.Current.Properties["LoggedInUserLanguage"].ToString()));
                        }
                        Application.Current.MainPage = new Login();
                    });
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }


        }
        private void Retry_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Retry runs the same check as the constructor.
                Task.Run(async () =>
                {
                   AlertDisplys().Wait();
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        public async Task AlertDisplys()
        {
            try
            {
                ViewModel.IsBusy = true;
                ViewModel.AlertDisply = false;
                // For example, a first attempt made offline sets the flag to false, so a retry
                // waits 2000 ms before testing the connection again.
                if (!isInternetConnected)
                {
                    await Task.Delay(2000);
                }
                if (!CrossConnectivity.Current.IsConnected)
                {
                    isInternetConnected = false;
                    ViewModel.IsBusy = false;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The label is updated on the main thread because this method runs on a
                        // Task.Run worker.
                        alertmsgText.Text = ViewModel.InterNetAlertMsgTxt;
                    });
                    ViewModel.AlertDisply = true;
                }
                else
                {
                    isInternetConnected = true;
                    // The version and settings are fetched in that order, and only after the
                    // server answers.
                    if (await ViewModel.CheckServerStatus(Shared.Instance.ApiUrl))
                    {
                        ViewModel.GetWebAppVersion(Shared.Instance.ApiUrl).Wait();
                        ViewModel.GetMobileSettings().Wait();
                        SetLandingPage();
                    }
                    else
                    {
                        // An unreachable server shows the API message rather than the internet
                        // one.
                        ViewModel.IsBusy = false;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            alertmsgText.Text = ViewModel.APIAlertMsgTxt;
                        });
                        ViewModel.AlertDisply = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported and then handled like an unreachable server, so the
                // user still gets the alert and the retry button.
                Crashes.TrackError(ex);
                ViewModel.IsBusy = false;
                Device.BeginInvokeOnMainThread(() =>
                {
                    alertmsgText.Text = ViewModel.APIAlertMsgTxt;
                });
                ViewModel.AlertDisply = true;
            }
        } 
    }
}
