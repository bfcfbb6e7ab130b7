/*
 * Backs a profile details page. It exposes fixed label texts and the user's name, image and
 * designation for binding, and fetches property, language, property-setting and favourite-resource
 * data through the API client. Most fetched results are written into the app-wide Shared.Instance
 * object rather than kept here, so other screens read the same settings and favourites. Each fetch
 * catches any exception, reports it to App Center Crashes and continues with a default result
 * instead of throwing to the caller. Shared.Instance.User must already be set before construction
 * and before the favourite calls.
 */
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ELBEREN.ViewModels
{
    public class ProfileDetailsViewModel : BaseViewModel
    {
        #region public properties

        public string PageTitleText { get { return GeneralConstants.CAP_PROFILE_DETAILS; } }
        public string DetailsText { get { return GeneralConstants.DETAILS; } }

        public string MyprimarypropertyText { get { return GeneralConstants.MY_PRIMARY_PROPERTY; } }

        public string LanguagepreferenceText { get { return GeneralConstants.LANGUAGE_PREFERENCE; } }

        public string UpdatestatusText { get { return GeneralConstants.UPDATE_STATUS; } }

        /// <summary>
        /// Recomputed on every read from the user's current language preference, and never raises a
        /// change notification of its own.
        /// </summary>
        public string FavouriteLabelText { get { return GetFavouriteText(); } }

        private string displayName;
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; OnPropertyChanged("DisplayName"); }
        }

        private string designation;
        public string Designation
        {
            get { return designation; }
            set { designation = value; OnPropertyChanged("Designation"); }
        }

        private ImageSource profileImage;
        public ImageSource ProfileImage
        {
            get { return profileImage; }
            set { profileImage = value; OnPropertyChanged("ProfileImage"); }
        }

        /// <summary>
        /// These list and selection properties do not raise PropertyChanged, so a bound view only
        /// sees values assigned before it reads them.
        /// </summary>
        public List<Property> PropertyList { get; set; }

        public List<Property> AllRegionPropertyList { get; set; }

        public string SelectedLanguage { get; set; }

        public string SelectedPropertyId { get; set; }

        #endregion


        #region protected members
        protected IApiHelper _apiHelper;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileDetailsViewModel" /> class.
        /// </summary>
        /// <param name="apiHelper">The API helper.</param>
        public ProfileDetailsViewModel(IApiHelper apiHelper)
        {
            // Requests go through _client. The display name is copied once here, so later changes
            // to the shared user are not shown unless DisplayName is set again.
            _client = apiHelper;
            DisplayName = Shared.Instance.User.DisplayName;
        }

        /// <summary>
        /// Gets the location.
        /// </summary>
        /// <returns></returns>
        public async Task<List<Property>> GetLocation()
        {
            // IsBusy is lowered after the catch, so it is cleared whether the request succeeds or
            // throws. On failure the caller gets an empty list, not an exception.
            IsBusy = true;
            List<Property> propertyResult = new List<Property>();
            try
            {
                propertyResult = await _client.PostJsonAsync<object, List<Property>>("/api/PropertyInfo/GetPropertyInfoListByRole", new
                {
                    RoleId = Shared.Instance.User.RoleId,
                    IsPago = true
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            return propertyResult;
        }


        /// <summary>
        /// Gets the language.
        /// </summary>
        public async Task<List<LanguageModel>> GetLanguage()
        {
            // Follows the same pattern as GetLocation: an empty list comes back when the request
            // throws.
            IsBusy = true;
            List<LanguageModel> languageResult = new List<LanguageModel>();
            try
            {
                languageResult = await _client.GetJsonAsync<List<LanguageModel>>("/api/Language").ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            return languageResult;
        }

        /// <summary>
        /// Fetches values for every known setting id of one property and stores them in
        /// Shared.Instance.PropertySettings. Nothing is requested when propertyId is null or empty
        /// or no app settings are loaded, and a null reply keeps the previous settings. The result
        /// is always true, even after a failed request, so it only signals completion.
        /// </summary>
        public async Task<bool> GetPropertyBasedSettings(string propertyId)
        {
            IsBusy = true;
            try
            {
                if (!string.IsNullOrEmpty(propertyId))
                {
                    if (Shared.Instance.AppSettingsList != null && Shared.Instance.AppSettingsList.Any())
                    {
                        // Null settings and empty ids are skipped. For example, ids A, empty, B
                        // send [A, B].
                        var settingIds = new System.Collections.ArrayList();
                        foreach (AppSettings appSetting in Shared.Instance.AppSettingsList)
                        {
                            if (appSetting != null && !string.IsNullOrEmpty(appSetting.SettingId))
                            {
                                settingIds.Add(appSetting.SettingId);
                            }
                        }
                        var propertySettingResult = await _client.PostJsonAsync<object, List<PropertySettings>>("/api/PropertySetting", new
                        {
                            PropertyId = propertyId,
                            SettingIds = settingIds
                        }).ConfigureAwait(false);

                        if (propertySettingResult != null)
                        {
                            Shared.Instance.PropertySettings = propertySettingResult;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            IsBusy = false;
            return true;
        }

        private string GetFavouriteText()
        {
            // en-us gets the FAVORITES spelling, while en-gb and any other language fall back to
            // FAVOURITES. The ?? operator guarantees a non-null label.
            switch (Shared.Instance.User.LanguagePreference.ToLower())
            {
                case "en-us":
                    return GeneralConstants.FAVORITES ?? "";
                case "en-gb":
                    return GeneralConstants.FAVOURITES ?? "";
                default:
                    return GeneralConstants.FAVOURITES ?? "";
            }
        }
        /// <summary>
        /// Loads the user's favourite resources for their primary property. Only the first entry of
        /// the reply is used: its UserFavouritesId is stored, and its comma-separated ResourceIds
        /// become Shared.Instance.FavouriteResourcesIds. Unlike the other fetches, this one does
        /// not touch IsBusy.
        /// </summary>
        public async Task LoadFavouriteResources()
        {
            try
            {
                var favouritesResourceRequest = new GetFavouriteResourcesRequest
                {
                    FavouriteType = (int)UserFavouritesType.Resources,
                    ForeignSystemContactId = Shared.Instance.User.AppUserId,
                    SelectedProperty = Shared.Instance.User.PrimaryPropertyId
                };
                var favouritesResourceResponse = await _client.PostJsonAsync<object, List<GetFavouriteResourcesResponse>>("/api/UserFavourites", favouritesResourceRequest)
                    .ConfigureAwait(false);

                if (favouritesResourceResponse != null && favouritesResourceResponse.Any())
                {
                    // The list is replaced rather than appended to, so ids from an earlier load
                    // never linger.
                    Shared.Instance.FavouriteResourcesIds = new List<string>();
                    var favouritesResource = favouritesResourceResponse.FirstOrDefault();
                    if (favouritesResource != null)
                    {
                        Shared.Instance.UserFavouritesId = favouritesResource.UserFavouritesId;
                        if (!string.IsNullOrWhiteSpace(favouritesResource.ResourceIds))
                        {
                            // Blank pieces are dropped, but other pieces are kept untrimmed. For
                            // example, "r1,,r2, " yields [r1, r2].
                            var resources = favouritesResource.ResourceIds.Split(',');

                            foreach (string resource in resources)
                            {
                                if (!string.IsNullOrWhiteSpace(resource))
                                {
                                    Shared.Instance.FavouriteResourcesIds.Add(resource);
                                }
                            }
                        }
                        else
                        {
                            Shared.Instance.FavouriteResourcesIds = new List<string>();
                        }
                    }
                }
                else
                {
                    // An empty or null reply clears the favourites. A request that throws leaves
                    // the previous list untouched.
                    Shared.Instance.FavouriteResourcesIds = new List<string>();
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
    }
}
