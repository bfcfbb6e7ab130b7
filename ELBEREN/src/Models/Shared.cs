/*
 * Keeps a single process-wide store of session state: the API base URL, company key, token,
 * signed-in User, search criteria, settings, lookup lists, booking and edit-booking values and
 * many feature flags. Instance creates the one object lazily under a lock. ApiUrl and CompanyKey
 * cache their value in a private backing member and fill it from Application.Current.Properties,
 * and ApiUrl also falls back to Xamarin.Essentials Preferences. Their setters write to the stores
 * and clear the cache, so the next read reloads the value. Most other members are plain
 * auto-properties with no checks.
 */
using ELBEREN.Models.Booking;
using System.Collections.Generic;
using System;
using Xamarin.Forms;
using ELBEREN.Models.AutoAddons;
using static Xamarin.Essentials.Permissions;
using ELBEREN.Models.HybridWebViewModels;
using ELBEREN.Utilities;

namespace ELBEREN.Models
{
    public class Shared
    {

        public string Token { get; set; }

        private string _apiUrl { get; set; }
        /// <summary>
        /// The getter reloads whenever the cached value is null, empty or whitespace. A non-empty
        /// "ApiBaseUrl" entry in Application.Current.Properties wins; otherwise a non-empty
        /// Preferences value is used and copied into Properties, so the next reload finds it there.
        /// If neither store holds a value, the cached value is returned as it is, which is null
        /// after a set. Reading it needs Application.Current to be set.
        /// </summary>
        public string ApiUrl
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_apiUrl))
                {
                    if (Application.Current.Properties.ContainsKey("ApiBaseUrl")
                        && !string.IsNullOrEmpty(Application.Current.Properties["ApiBaseUrl"].ToString()))
                    {
                        _apiUrl = Application.Current.Properties["ApiBaseUrl"].ToString();
                    }
                    else if (Xamarin.Essentials.Preferences.ContainsKey("ApiBaseUrl")
                        && !string.IsNullOrEmpty(Xamarin.Essentials.Preferences.Get("ApiBaseUrl", "")))
                    {
                        _apiUrl = Xamarin.Essentials.Preferences.Get("ApiBaseUrl", "");
                        Application.Current.Properties["ApiBaseUrl"] = _apiUrl;
                    }
                }
                return _apiUrl;
            }
            set
            {
                // Writes to both stores, so either lookup branch in the getter can find the value.
                Application.Current.Properties["ApiBaseUrl"] = value;
                Xamarin.Essentials.Preferences.Set("ApiBaseUrl", value);

                // clear backing variable to enable getting fresh value
                _apiUrl = null;

            }
        }

        private string _companyKey { get; set; }
        /// <summary>
        /// Follows the same cached pattern as ApiUrl, but reads only Application.Current.Properties
        /// under Constants.CompanyKeyProperty, with no Preferences fallback, so the value lasts
        /// only as long as that dictionary holds it.
        /// </summary>
        public string CompanyKey
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_companyKey))
                {
                    if (Application.Current.Properties.ContainsKey(Constants.CompanyKeyProperty)
                        && !string.IsNullOrEmpty(Application.Current.Properties[Constants.CompanyKeyProperty].ToString()))
                    {
                        _companyKey = Application.Current.Properties[Constants.CompanyKeyProperty].ToString();
                    }
                }
                return _companyKey;
            }
            set
            {
                // Only the Properties dictionary is written here, and the getter reads this same
                // key on its next call.
                Application.Current.Properties[Constants.CompanyKeyProperty] = value;
                // clear backing variable to enable getting fresh value
                _companyKey = null;
            }
        }
        public string SpaceTypeId { get; set; }
        public bool IsDesk { get; set; }
        /// <summary>
        /// Always the opposite of IsDesk; it has no setter, so choosing room or desk is done only
        /// by setting IsDesk.
        /// </summary>
        public bool IsRoom { get { return !IsDesk; } }
        public string ResourceLabel { get; set; }
        public string BookingId { get; set; }
        public string BookingItemId { get; set; }
        public string BookingItemBusyId { get; set; }
        public IEnumerable<ResourceAddon> Addons { get; set; }
        public Service AvailableServices { get; set; }
        public bool ShowAddonPrice { get; set; }

        public string LayoutTypeId { get; set; }


        public User User { get; set; }

        public SearchCriteria SearchCriteria { get; set; }

        public List<AppSettings> AppSettingsList { get; set; }

        /// <summary>
        /// Lists initialised to empty here can be added to straight away, while AppSettingsList,
        /// PropertySettings, HolidayList and the other lists without an initialiser start as null.
        /// </summary>
        public List<StatusModel> StatusDataList { get; set; } = new List<StatusModel>();
        public List<ClientMatter> ClientMatterMasterList { get; set; } = new List<ClientMatter>();

        public List<CodeLookup> CodeLookupMasterList { get; set; } = new List<CodeLookup>();

        public List<PropertySettings> PropertySettings { get; set; }

        public List<Holiday> HolidayList { get; set; }

        public BRESetting BRESetting { get; set; }

        public bool IsExceptionOccured { get; set; }

        public List<EditSelectedAddonModel> EditSelectedAddonsData { get; set; } = new List<EditSelectedAddonModel>();

        /// <summary>
        /// Temp-prefixed members, here and below, are independent properties, and nothing in this
        /// class copies values between them and their plain counterparts.
        /// </summary>
        public List<EditSelectedAddonModel> TempEditSelectedAddonsData { get; set; } = new List<EditSelectedAddonModel>();


        /// <summary>
        /// Starts true, unlike the other settable bool flags here, which default to false.
        /// </summary>
        public bool IsChargeBackFPToMobileServices { get; set; } = true;

        public List<BookingStatusModel> BookingStatusList { get; set; } = new List<BookingStatusModel>();

        /// <summary>
        /// All avaiable favourite resource ids for user
        /// </summary>
        public List<string> FavouriteResourcesIds = new List<string>();

        /// <summary>
        /// UserFavouriteId Store beacause while deleat need for user Id
        /// </summary>
        public string UserFavouritesId { get; set; } = string.Empty;

        #region Singleton Creation
        /// <summary>
        /// Volatile, so a thread that reads Instance outside the lock sees either null or the fully
        /// built object.
        /// </summary>
        private static volatile Shared instance = null;
        /// <summary>
        /// Lock object used only by the Instance getter.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Private, so outside this class Instance is the only way to get a Shared object.
        /// </summary>
        private Shared() { }

        public static Shared Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {

                        // Checked again inside the lock: if two threads both saw null, the first
                        // creates the object, and the second enters after it, finds the object set
                        // and reuses it instead of replacing it.
                        if (instance == null)
                            instance = new Shared();
                    }
                }

                return instance;
            }
        }
        #endregion

        /// <summary>
        /// The time zone name and UserSpecificTimeZoneInfo below are set separately, and nothing
        /// here keeps them matching.
        /// </summary>
        public string UserSpecificTimeZone { get; set; }

        /// <summary>
        /// A stored value, not a clock: it keeps whatever time was assigned until it is set again.
        /// </summary>
        public DateTime UserSpecificDateTime { get; set; }

        public TimeZoneInfo UserSpecificTimeZoneInfo { get; set; }

        public string SAML2URL { get; set; }

        public string AppUserId { get; set; }

        public bool IsSAMLEnabled { get; set; }

        public string MDMAppConfig_ApiUrl { get; set; }

        public bool IsTenantDCFunctionalityEnabled { get; set; }

        public int BookingTypeDurationMin { get; set; }

        public int BookingTypeDurationMax { get; set; }

        public string BookingTypeName { get; set; }

        public bool IsTimeframeRestrictionActive { get; set; }

        public bool IsAllowParticipants { get; set; }

        public bool IsFloorPlanEnabled { get; set; }

        public bool IsEnableColleagueSearchOnFloorPlan { get; set; }

        public string UserPrefLanguage { get; set; }

        public MyBookingsToFloorPlan MyBookingsToFloorPlan { get; set; }

        public bool IsFPToMobileServices { get; set; }

        public FloorPlanToMobile FloorPlanToMobile { get; set; }

        public bool IsMyBookingsToServices { get; set; }

        public bool IsBookARoomEnabled { get; set; }

        public bool IsBookADeskEnabled { get; set; }

        public string WebAppVersion { get; set; }

        public bool RequestAuthFunctionalityId { get; set; }

        public List<Setting> CancellationBRESettings { get; set; }

        public bool IsTokenGenerationError { get; set; }

        public bool isForceCompanyKey { get; set; }

        public IEnumerable<SelectedAttendeesList> SelectedAttendeesList { get; set; }

        public string TempCurrentAPI { get; set; }

        public string TempCurrentCompanyKey { get; set; }

        public bool IsEnableGlobalCheckInCheckOut { get; set; }

        public string ResourceTypeId { get; set; }

        public bool IsRegionEnabled { get; set; }

        public bool IsDisableDynamicSearchExternalVisitors { get; set; }
        public bool IsValidateExternalAttendeeEmail { get; set; }

        public bool IsValidateExternalAttendeeCompany { get; set; }

        public bool IsResourceHasAutomaticAddons { get; set; }

        public List<AutomaticAddonList> ResourceAutoAddonsList { get; set; }

        public bool IsBaseVersionEqualOrGreater_V8 { get; set; }

        public bool Is24HourFormat { get; set; }
        public bool AvailableResourceSelected { get; set; }
        public bool IsUserUpdatedProfilePic { get; set; }

        public bool IsProfileInstructionPopupAlreadyVisible { get; set; }
        public string TimeZone { get; set; }

        public List<HomePageTiles> PageTiles { get; set; }

        public string SelectedResourceBookingId { get; set; }

        public string TempSelectedResourceBookingId { get; set; }

        public string SelectedResourceBookingTypeId { get; set; }

        public string TempSelectedResourceBookingTypeId { get; set; }

        public ResourceItem SelectedResourceItem { get; set; }


        public bool IsClientMatterorGLcodeEnabledinEditBooking { get; set; }

        public bool TempIsClientMatterorGLcodeEnabledinEditBooking { get; set; }


        public bool IsEditBooking { get; set; }


        public bool TempIsEditBooking { get; set; }

        public string EditBookingTitle { get; set; }

        public string TempEditBookingTitle { get; set; }

        public string EditBookingNotes { get; set; }

        public string TempEditBookingNotes { get; set; }

        public string ResourceBookingItemId { get; set; }

        public bool IsClientMatterGLcodeValueReset { get; set; } = false;

        public string DefaultBookingStatus { get; set; }

        public string DefaultRequireAuthStatus { get; set; }

        public bool IsFavouriteEnable { get; set; } = false;

        public bool IsEPStatusEnable { get; set; } = false;

        public bool IsRegisterForgetPasswordButtonEnable { get; set; } = false;

        //primary property name for login page
        public string PrimaryPropertyName { get; set; }

        //hide external visitor on floor plan in edit booking screen
        public bool HideExternalVisitor { get; set; }

        /// <summary>
        /// Held as a string, so callers must parse it before comparing counts.
        /// </summary>
        public string MaxParticipantCount { get; set; }
        public bool IsAllowBookingEnabled { get; set; } = false;

        public bool IsHourextend { get; set; } = false;

        /// <summary>
        /// SelectedPropertyTimeZone and SelectedPropertyTimeZoneId are set separately, and nothing
        /// here derives one from the other.
        /// </summary>
        public TimeZoneInfo SelectedPropertyTimeZone { get; set; }

        /// <summary>
        /// The property start and end times are held as strings, so they must be parsed before they
        /// can be compared.
        /// </summary>
        public string SelectedPropertyStartTime { get; set; }

        public string SelectedPropertyEndTime { get; set; }

        public bool IsTimeZoneCheck { get; set; }

        public string SelectedPropertyTimeZoneId { get; set; }

    }
}
