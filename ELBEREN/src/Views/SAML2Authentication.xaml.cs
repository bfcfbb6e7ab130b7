/*
 * Hosts a web view that opens the SAML2 sign-in URL from shared state and watches each completed
 * navigation. When a URL containing "SAML20Authentication" appears, its query string is parsed and
 * AppUserId is stored in shared state. Then the user's details, culture, translated text, time
 * zone, roles and booking item status are loaded in order before redirecting home. Failures are
 * reported to crash tracking rather than shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CommonServiceLocator;
using ELBEREN.ViewModels;
using ELBEREN.Utilities;
using ELBEREN.Contracts;
using Microsoft.AppCenter.Crashes;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SAML2Authentication : ContentPage
    {
        SAML2AuthenticationModel ViewModel;
        public SAML2Authentication()
        {
            InitializeComponent();
            ViewModel = ServiceLocator.Current.GetInstance<SAML2AuthenticationModel>();
            // Called before Source is assigned, so it runs before the first page loads.
            DependencyService.Get<IUserAgentService>().SetUserAgent();
            Webview.Source = Models.Shared.Instance.SAML2URL;
            Webview.Navigated += Webview_Navigated;
        }

        private void Webview_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Hidden after every navigation, whether or not the URL matches.
            ActivitySpinner.IsVisible = false;
            try
            {
                if (!string.IsNullOrWhiteSpace(e.Url.ToString()))
                {
                    var Url = e.Url.ToString();
                    if (Url.Contains("SAML20Authentication"))
                    {
                        var myUri = new Uri(Url);
                        var parameters = HttpUtility.ParseQueryString(myUri);
                        if (parameters != null && parameters.Count > 0)
                        {
                            // First throws if no AppUserId key is present; the outer catch then
                            // records it and the user stays on the page.
                            Models.Shared.Instance.AppUserId = parameters.First(x => x.Key.Equals("AppUserId", StringComparison.OrdinalIgnoreCase)).Value;
                        }
                        // If no parameters were parsed, any AppUserId already in shared state is
                        // used here.
                        if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.AppUserId))
                        {
                            GetUserDeatils();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// async void, so all failures must be caught here. The steps run one after another, and
        /// the redirect happens only if every step succeeds.
        /// </summary>
        async void GetUserDeatils()
        {
            
            try
            {
                await ViewModel.GetUserDetails();
                Translator.SetUserCulture();
                LoginViewModel loginViewModel = ServiceLocator.Current.GetInstance<LoginViewModel>();
                await loginViewModel.GettingTranslatedText();
                await loginViewModel.GetUserTimeZone();
                await loginViewModel.GetUserRoles();
                await loginViewModel.GetBookingItemStatus();
                Device.BeginInvokeOnMainThread(() =>
                {
                    PageHelper.RedirectToHome();
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }
    }
    public static class HttpUtility
    {
        public static Dictionary<string, string> ParseQueryString(Uri uri)
        {
            try
            {
                // For "?AppUserId=42&x", the leading '?' is dropped and "x" is skipped because it
                // has no '=', giving {AppUserId: "42"}. Parts with more than one '=' are skipped
                // too, and a repeated key makes ToDictionary throw.
                return (from o in uri.Query.Substring(uri.Query.IndexOf('?') + 1).Split('&')
                        let items = o.Split('=')
                        where items.Count() == 2
                        select new { Key = Uri.UnescapeDataString(items[0]), Value = Uri.UnescapeDataString(items[1]) })
                       .ToDictionary(pair => pair.Key, pair => pair.Value);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // The caller treats null as no parameters.
                return null;
            }
           
        }
    }
}
