/*
 * Backs the booking options home screen. The tile captions are looked up in
 * Shared.Instance.PageTiles, with GeneralConstants fallbacks. Construction shows a logout button
 * when SAML is off and may open a one-time, three-slide instruction popup whose Next and Finish
 * commands this class also handles. It starts background loads that fill client-matter and
 * code-lookup lists on the Shared singleton. Other shared state, such as favourite resource ids
 * and the stored client logo URL, is written by the load and logout methods.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.Utilities;
using ELBEREN.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Version = System.Version;

namespace ELBEREN.ViewModels
{
    public class BookingOptionViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private bool isLogoutButtonVisible = false;
        private int position;
        private bool isNextButtonVisible = true;
        private ObservableCollection<ProfileStatusStartupModel> imageList = new ObservableCollection<ProfileStatusStartupModel>();
        /// <summary>
        /// Fallback logo URL, used only while no non-empty "ClientLogoUrl" application property
        /// exists.
        /// </summary>
        private string _clientLogoUrl = "";
        public string DisplayName { get; set; }
        public bool IsLogoutButtonVisible { get { return isLogoutButtonVisible; } set { isLogoutButtonVisible = value; OnPropertyChanged("IsLogoutButtonVisible"); } }
        public int Position { get { return position; } set { position = value; OnPropertyChanged("Position"); } }
        public bool IsNextButtonVisible { get { return isNextButtonVisible; } set { isNextButtonVisible = value; OnPropertyChanged("IsNextButtonVisible"); } }
        public ObservableCollection<ProfileStatusStartupModel> ImageList { get { return imageList; } set { imageList = value; OnPropertyChanged("ImageList"); } }
        /// <summary>
        /// The getter prefers the persisted application property over the field, so while that
        /// property holds a value, the setter's notification still fires but the returned URL does
        /// not change.
        /// </summary>
        public string ClientLogoUrl
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("ClientLogoUrl") && !string.IsNullOrEmpty(Application.Current.Properties["ClientLogoUrl"].ToString()))
                {
                    return (Application.Current.Properties["ClientLogoUrl"].ToString());
                }
                else
                {
                    return _clientLogoUrl;
                }
            }
            set { _clientLogoUrl = value; OnPropertyChanged("ClientLogoUrl"); }
        }

        /// <summary>
        /// When PageTiles is loaded and the tile with this fixed ListItemId is present, its
        /// LocaleDisplayName is returned even if empty. Otherwise the constant caption is used. The
        /// five tile captions below follow the same pattern with their own id and fallback.
        /// </summary>
        public string FloorPlanText
        {
            get
            {
                if (Shared.Instance.PageTiles != null)
                {
                    var tile = Shared.Instance.PageTiles.FirstOrDefault(x => x.ListItemId == "30cfa1e1-7b28-4c40-a943-a22016a3438a");
                    if (tile != null)
                        return tile.LocaleDisplayName;
                    if (tile == null)
                        return GeneralConstants.CAP_FLOOR_PLAN;
                    return tile.Name;
                }
                return GeneralConstants.CAP_FLOOR_PLAN;
            }
        }

        /// <summary>
        /// Same lookup as FloorPlanText with its own tile id and fallback caption.
        /// </summary>
        public string FloorPlanColleagueText
        {
            get
            {
                if (Shared.Instance.PageTiles != null)
                {
                    var tile = Shared.Instance.PageTiles.FirstOrDefault(x => x.ListItemId == "fe5a71e4-ca07-47fc-b933-f30bda3ce8dd");
                    if (tile != null)
                        return tile.LocaleDisplayName;
                    if (tile == null)
                        return GeneralConstants.CAP_FLOOR_PLAN_COLLEAGUE;
                    return tile.Name;
                }
                return GeneralConstants.CAP_FLOOR_PLAN_COLLEAGUE;
            }
        }
        /// <summary>
        /// Same lookup as FloorPlanText with its own tile id and fallback caption.
        /// </summary>
        public string BookARoomText
        {
            get
            {
                if (Shared.Instance.PageTiles != null)
                {
                    var tile = Shared.Instance.PageTiles.FirstOrDefault(x => x.ListItemId == "0b2caa6a-ad66-4dcd-bd5f-59602ac532cf");
                    if (tile != null)
                        return tile.LocaleDisplayName;
                    if (tile == null)
                        return GeneralConstants.CAP_BOOK_A_ROOM;
                    return tile.Name;
                }
                return GeneralConstants.CAP_BOOK_A_ROOM;
            }
        }

        /// <summary>
        /// Same lookup as FloorPlanText with its own tile id and fallback caption.
        /// </summary>
        public string BookADeskText
        {
            get
            {
                if (Shared.Instance.PageTiles != null)
                {
                    var tile = Shared.Instance.PageTiles.FirstOrDefault(x => x.ListItemId == "4b6a8c92-b180-4488-b435-70a1d4338975");
                    if (tile != null)
                        return tile.LocaleDisplayName;
                    if (tile == null)
                        return GeneralConstants.CAP_BOOK_A_DESK;
                    return tile.Name;
                }
                return GeneralConstants.CAP_BOOK_A_DESK;
            }
        }

        /// <summary>
        /// Same lookup as FloorPlanText with its own tile id and fallback caption.
        /// </summary>
        public string MyBookingsText
        {
            get
            {
                if (Shared.Instance.PageTiles != null)
                {
                    var tile = Shared.Instance.PageTiles.FirstOrDefault(x => x.ListItemId == "a2db4699-e20f-40cb-bdb7-a364c0a05dfa");
                    if (tile != null)
                        return tile.LocaleDisplayName;
                    if (tile == null)
                        return GeneralConstants.CAP_MY_BOOKINGS;
                    return tile.Name;
                }
                return GeneralConstants.CAP_MY_BOOKINGS;
            }
        }

        /// <summary>
        /// Same lookup as FloorPlanText with its own tile id and fallback caption.
        /// </summary>
        public string ScanText
        {
            get
            {
                if (Shared.Instance.PageTiles != null)
                {
                    var tile = Shared.Instance.PageTiles.FirstOrDefault(x => x.ListItemId == "560ca9d1-0971-412a-a88a-8630e6696f0d");
                    if (tile != null)
                        return tile.LocaleDisplayName;
                    if (tile == null)
                        return GeneralConstants.CAP_SCAN;
                    return tile.Name;
                }
                return GeneralConstants.CAP_SCAN;
            }
        }
        
        public string HomeText
        {
            get { return GeneralConstants.CAP_HOME; }
        }
        public string ImageContent1Text
        {
            get { return GeneralConstants.AVATAR_INFO; }
        }
        public string ImageContent2Text
        {
            get { return GeneralConstants.TEAM_COLLABORATION; }
        }
        public string ImageContent3Text
        {
            get { return GeneralConstants.SET_STATUS_INFO; }
        }
        public string NextText
        {
            get { return GeneralConstants.NEXT; }
        }
        public string FinishText
        {
            get { return GeneralConstants.FINISH; }
        }

        /// <summary>
        /// Each read of these command properties builds a new Command that wraps one of the private
        /// handlers below.
        /// </summary>
        public ICommand LogoutCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async () => await LogoutAsyc());
            }
        }

        public ICommand NextButtonCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() => NextAsyc());
            }
        }

        public ICommand FinishButtonCommand
        {
            get
            {
                // FinishAsyc is async void, so the command's execution returns before the popup
                // has been removed.
                return new Xamarin.Forms.Command(() => FinishAsyc());
            }
        }

        public ICommand ItemChangedCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() => ItemChangedAsyc());
            }
        }

        /// <summary>
        /// Reads Shared.Instance.User, which must already be set, and clears the shared SpaceTypeId
        /// for the new flow.
        /// </summary>
        public BookingOptionViewModel(IApiHelper apiHelper)
        {
            this._client = apiHelper;
            Shared.Instance.SpaceTypeId = string.Empty;
            DisplayName = Shared.Instance.User.DisplayName;

            if (!Shared.Instance.IsSAMLEnabled)
            {
                IsLogoutButtonVisible = true;
            }

            // The instruction popup needs all of these: the web app version string is present and
            // not older than the constant, EP status is enabled, and the stored flag is not
            // already true. A non-empty string that System.Version cannot parse throws here.
            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                Version webappVersion = new Version(Shared.Instance.WebAppVersion);
                var mobileAppVersion = new Version(GeneralConstants.AppVersion_V8200);
                if (webappVersion >= mobileAppVersion)
                {
                    if (Shared.Instance.IsEPStatusEnable)
                    {
                        if (!(Application.Current.Properties.ContainsKey("IsProfileInstructionPopupAlreadyVisible") && (bool)Application.Current.Properties["IsProfileInstructionPopupAlreadyVisible"]) && Shared.Instance.IsEPStatusEnable)
                        {
                            // The flag is set before the popup opens, so it shows only once. It is
                            // saved in a background task that is not awaited.
                            Application.Current.Properties["IsProfileInstructionPopupAlreadyVisible"] = true;
                            Task.Run(async () =>
                            {
                                await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                            });

                            // The slide order matters: NextAsyc and ItemChangedAsyc treat index 2,
                            // the third slide, as the last one.
                            ImageList.Add(new ProfileStatusStartupModel { ImageItem = "profileindication.png", ImageContent = ImageContent1Text });
                            ImageList.Add(new ProfileStatusStartupModel { ImageItem = "statusteamindication.png", ImageContent = ImageContent2Text });
                            ImageList.Add(new ProfileStatusStartupModel { ImageItem = "setstatusindication.png", ImageContent = ImageContent3Text });

                            Task.Run(async () =>
                            {
                                // The popup gets this instance, so its Next, Finish and
                                // item-changed actions run the commands defined here.
                                await PopupNavigation.Instance.PushAsync(new ProfileDetailsInstructionPopup(this));
                            });
                        }
                    }
                }
            }


            // Both master-record loads are started without being awaited and may run in parallel.
            // The constructor returns before they finish, so the Shared lists may still hold
            // earlier values.
            Task.Run(async () =>
            {
                await LoadClientMatterMasterRecord();
            });

            Task.Run(async () =>
            {
                await LoadCodeLookupMasterRecord();
            });
        }

        /// <summary>
        /// Posts the user's id and primary property and reads only the first favourites record. Its
        /// comma-separated ResourceIds are split with blank entries dropped: for example, "a,,b"
        /// gives the list a, b. An empty or null response resets the list to empty. An exception is
        /// reported to Crashes and leaves the shared values as they were.
        /// </summary>
        public async Task LoadFavouriteResources()
        {
            try
            {
                var request = new GetFavouriteResourcesRequest() { FavouriteType = (int)UserFavouritesType.Resources, ForeignSystemContactId = Shared.Instance.User.AppUserId, SelectedProperty = Shared.Instance.User.PrimaryPropertyId };


                // ConfigureAwait(false) may resume off the UI thread. The code after it writes
                // only Shared state and no bound property.
                var result = await this._client.PostJsonAsync<object, List<GetFavouriteResourcesResponse>>("/api/UserFavourites", request).ConfigureAwait(false);
                if (result != null && result.Any())
                {
                    // The list is replaced here before the first element is checked. A null first
                    // element therefore still leaves an empty list, while UserFavouritesId stays
                    // unchanged.
                    Shared.Instance.FavouriteResourcesIds = new List<string>();
                    var userFavoutire = result.FirstOrDefault();
                    if (userFavoutire != null)
                    {
                        Shared.Instance.UserFavouritesId = userFavoutire.UserFavouritesId;
                        if (!string.IsNullOrWhiteSpace(userFavoutire.ResourceIds))
                        {
                            var strResults = userFavoutire.ResourceIds.Split(',');
                            foreach (var id in strResults)
                            {
                                if (!string.IsNullOrWhiteSpace(id))
                                {
                                    Shared.Instance.FavouriteResourcesIds.Add(id);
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
                    Shared.Instance.FavouriteResourcesIds = new List<string>();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Requests all client-matter records with five empty criteria values. The shared list is
        /// replaced only when the response has at least one item, so an empty reply keeps the
        /// previous list.
        /// </summary>
        public async Task LoadClientMatterMasterRecord()
        {
            try
            {
                var criteria = new ClientMatterCriteria(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                var result = await this._client.PostJsonAsync<object, List<ClientMatter>>("/api/Chargeback/GetClientMatterMasterRecords", criteria).ConfigureAwait(false);
                if (result != null && result.Any())
                {
                    Shared.Instance.ClientMatterMasterList = result;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Same approach as LoadClientMatterMasterRecord, with four empty criteria values and the
        /// code-lookup endpoint.
        /// </summary>
        public async Task LoadCodeLookupMasterRecord()
        {
            try
            {
                var criteria = new CodeLookupCriteria(string.Empty, string.Empty, string.Empty, string.Empty);
                var result = await this._client.PostJsonAsync<object, List<CodeLookup>>("/api/Chargeback/GetCodeLookupMasterRecords", criteria).ConfigureAwait(false);
                if (result != null && result.Any())
                {
                    Shared.Instance.CodeLookupMasterList = result;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// The logo refresh is awaited first. Because UpdateCompanyLogo catches its own errors,
        /// logout still happens if the settings request fails.
        /// </summary>
        private async Task LogoutAsyc()
        {
            await UpdateCompanyLogo();
            PageHelper.LogOut();
        }

        private async Task UpdateCompanyLogo()
        {
            try
            {
                var model = new AppSettingsGetRequest<List<string>>(new List<string> { "MobileGlobal_DefaultCompanyLogo" });
                // The request names one setting key, and the response is searched for that same
                // ControlId.
                var appSettingsList = await this._client.PostJsonAsync<object, List<AppSettings>>("/api/Setting", model).ConfigureAwait(false);
                if (appSettingsList != null)
                {
                    var clientLogoUrlValue = appSettingsList.FirstOrDefault(w => w.ControlId == "MobileGlobal_DefaultCompanyLogo");
                    if (clientLogoUrlValue != null && !string.IsNullOrEmpty(clientLogoUrlValue.Value))
                    {
                        // Written to the application property that the ClientLogoUrl getter reads
                        // first. An empty value leaves any stored URL in place.
                        Application.Current.Properties["ClientLogoUrl"] = clientLogoUrlValue.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Advances the slide and wraps with modulo. With three slides, Position goes 0→1→2, and
        /// reaching 2 hides Next. From 2 it would wrap to 0, but Next is already hidden there.
        /// </summary>
        private void NextAsyc()
        {
            Position = (Position + 1) % ImageList.Count;
            if (Position == 2)
            {
                IsNextButtonVisible = false;
            }
        }

        private async void FinishAsyc()
        {
            // Removes the top popup, which is the instruction popup pushed by the constructor.
            await PopupNavigation.PopAsync();
        }

        /// <summary>
        /// Runs when the shown slide changes. Next is hidden only at index 2 and shown again on any
        /// other slide, so moving back from the last slide brings it back.
        /// </summary>
        private void ItemChangedAsyc()
        {
            if (Position == 2)
            {
                IsNextButtonVisible = false;
            }
            else
            {
                IsNextButtonVisible = true;
            }
        }
    }
}
