/*
 * Home screen view model that exposes fixed caption strings and a logout command. To log out, it
 * first asks the server, through the injected IApiHelper, for the default company logo setting. It
 * stores a non-empty value in Application.Current.Properties under ClientLogoUrl, where
 * LoginViewModel.ClientLogoUrl reads it, and then calls PageHelper.LogOut.
 */
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ELBEREN.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        public string PageTitleText
        {
            get
            {
                return GeneralConstants.CAP_HOME;

            }
        }

        public string ManageResourceText
        {
            get
            {
                return GeneralConstants.MANAGE_RESOURCE;
            }
        }

        public string ManageApiText
        {
            get
            {
                return GeneralConstants.MANAGE_API;
            }
        }

        public string LogoutText
        {
            get
            {
                return GeneralConstants.CAP_LOGOUT;
            }
        }


        /// <summary>
        /// The property is expression-bodied, so each read builds a new Command that wraps
        /// LogoutAsyc.
        /// </summary>
        public ICommand LogoutCommand => new Command(async () =>
        {
            await LogoutAsyc();
        });

        public HomeViewModel(IApiHelper apiHelper)
        {
            _client = apiHelper;
        }
        /// <summary>
        /// Logs the out asyc.
        /// </summary>
        /// <returns>The out asyc.</returns>
        async Task LogoutAsyc()
        {
            // Awaited first so the stored logo URL is updated before PageHelper.LogOut runs;
            // failures are swallowed inside, so logout still happens.
            await UpdateCompanyLogo();
            PageHelper.LogOut();
        }
        private async Task UpdateCompanyLogo()
        {
            try
            {

                List<AppSettings> apsettings = await _client.PostJsonAsync<object, List<AppSettings>>("/api/Setting", new
                {
                    ControlIds = new List<string> { "MobileGlobal_DefaultCompanyLogo" }
                }).ConfigureAwait(false);

                if (apsettings != null)
                {
                    // Only an entry whose ControlId matches the requested id counts. A missing
                    // entry or an empty Value leaves any previously stored URL in place.
                    AppSettings apiTranslationSettings = apsettings.FirstOrDefault(w => w.ControlId == "MobileGlobal_DefaultCompanyLogo");
                    if (apiTranslationSettings != null && !string.IsNullOrEmpty(apiTranslationSettings.Value))
                    {
                        Xamarin.Forms.Application.Current.Properties["ClientLogoUrl"] = apiTranslationSettings.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so a failed settings request never blocks
                // logout.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
    }
}
