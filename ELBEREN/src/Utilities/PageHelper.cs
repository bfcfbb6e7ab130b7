/*
 * Swaps the app's root page and clears session data, using the shared session object
 * Shared.Instance. RedirectToHome picks the landing page from the user's admin flag. LogOut
 * installs the default landing page and then clears the shared user and status list. ResetSettings
 * removes the stored username, password and language entries. Every method swallows any exception,
 * so a failure can leave state partly changed with no signal to the caller.
 */
using System;
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.Utilities;
using ELBEREN.Views;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace ELBEREN.Utilities
{
    public class PageHelper
    {
        private static IApiHelper _apiHelper;

        /// <summary>
        /// method name:RedirectToHome()
        /// Purpose: To redirect to home page based on the admin or non admin user
        /// </summary>
        public static void RedirectToHome()
        {
            try
            {
                // Shared.Instance.User must be set first; if it is null the dereference throws,
                // the catch discards the exception and the main page stays as it was.
                if (Shared.Instance.User.IsAdmin)
                {
                    Application.Current.MainPage = new Home();
                }
                else
                {
                    var parentPage = new NavigationPage(new BookingOption()) { Title = GeneralConstants.HOME };
                    Application.Current.MainPage = parentPage;
                }
            }
            catch (Exception)
            {
            }
        }

        public static void LogOut()
        {
            try
            {
                Application.Current.MainPage = new SetDefaultLandingPage();
                Shared.Instance.User = null;
                Shared.Instance.StatusDataList = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// method name: ResetSettings()
        /// Purpose: To remove the stored credentials and the logged in user's language
        /// </summary>
        public static void ResetSettings()
        {
            try
            {
                // Credentials may sit in either Application properties or Preferences, so a key
                // found in either one triggers removal from both.
                if (Application.Current.Properties.ContainsKey("username") || Preferences.ContainsKey("username"))
                {
                    Application.Current.Properties.Remove("username");
                    Preferences.Remove("username");
                }

                if (Application.Current.Properties.ContainsKey("password") || Preferences.ContainsKey("password"))
                {
                    Application.Current.Properties.Remove("password");
                    Preferences.Remove("password");
                }

                // Translate.ProvideValue reads this key, so markup translated after this removal
                // finds no culture name until the key is written again.
                if (Application.Current.Properties.ContainsKey("LoggedInUserLanguage"))
                {
                    Application.Current.Properties.Remove("LoggedInUserLanguage");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
