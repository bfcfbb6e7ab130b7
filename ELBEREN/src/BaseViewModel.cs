/*
 * Supplies the shared base for view models: property-change notification, a busy flag with its
 * inverse, and helpers that call the server through the protected _client, then copy results into
 * the Shared.Instance singleton and Application.Current.Properties. GetMobileSettings stores theme
 * colours that SetSVGReplaceMapValues reads back, so the replace map reflects server colours only
 * when rebuilt after settings load. The other helpers format dates and times from the user's
 * language preference and the 24-hour flag on Shared.Instance. _client is not assigned here, so a
 * derived class has to set it before any API helper runs.
 */
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Linq;
using System.Net.Http;
using Version = System.Version;

namespace ELBEREN
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Maps two fixed fill style strings to their configured replacements; rebuilt by
        /// SetSVGReplaceMapValues.
        /// </summary>
        public Dictionary<string, string> ReplaceMap { get; set; }
        /// <summary>
        /// Set only by GetWebAppVersion from the server's reported version; null until that
        /// succeeds.
        /// </summary>
        public Version Currentversion { get; set; }
        /// <summary>
        /// Parsed from GeneralConstants.WebAppVersion_V8 each time GetWebAppVersion gets a non-null
        /// reply.
        /// </summary>
        public Version BaseVersion_V8 { get; set; }

        /// <summary>
        /// Not assigned in this class; the API helpers dereference it inside their try blocks, so
        /// an unset client is only logged.
        /// </summary>
        protected IApiHelper _client;
        bool isBusy = false;
        private string _customeMessage;
        private string _resourceTypeLabel;
        /// <summary>
        /// Lets GetMobileSettings retry once on a null reply; once cleared it stays false for this
        /// instance, so later null replies are not retried.
        /// </summary>
        public bool IsFirstTimeNullCall = true;
        /// <summary>
        /// Reads Application.Current.Properties through SetSVGReplaceMapValues, so
        /// Application.Current must exist before any view model is created.
        /// </summary>
        public BaseViewModel()
        {
            SetSVGReplaceMapValues();
        }
        public void SetSVGReplaceMapValues()
        {
            // Starts from identity mappings and swaps in a stored colour only when its key exists
            // and is non-empty; e.g. ClientBackGroundColor "#123456" makes the first target
            // "fill:#123456;".
            string fillColorClientBackGroundColor = "fill:#2e4595;";
            string fillColorMobileGlobalSection3Colour = "fill:#ffffff;";

            if (Application.Current.Properties.ContainsKey("ClientBackGroundColor") && !string.IsNullOrEmpty(Application.Current.Properties["ClientBackGroundColor"].ToString()))
                fillColorClientBackGroundColor = "fill:" + Application.Current.Properties["ClientBackGroundColor"].ToString() + ";";

            if (Application.Current.Properties.ContainsKey("MobileGlobalSection3Colour") && !string.IsNullOrEmpty(Application.Current.Properties["MobileGlobalSection3Colour"].ToString()))
                fillColorMobileGlobalSection3Colour = "fill:" + Application.Current.Properties["MobileGlobalSection3Colour"].ToString() + ";";

            ReplaceMap = new Dictionary<string, string>
            {
            { "fill:#2e4595;", fillColorClientBackGroundColor },
            { "fill:#ffffff;", fillColorMobileGlobalSection3Colour },
            };
            // Raised because the dictionary is replaced rather than mutated, so bindings must
            // re-read the property.
            OnPropertyChanged("ReplaceMap");
        }
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
                // IsReady has no field of its own, so it is announced whenever isBusy is assigned;
                // both events fire even when the value is unchanged.
                OnPropertyChanged("IsReady");
            }
        }
        public bool IsReady
        {
            get { return !isBusy; }
        }
        public string CustomeMessage
        {
            get { return _customeMessage; }
            set
            {
                _customeMessage = value;
                OnPropertyChanged("CustomeMessage");
            }
        }
        public string ResourceTypeLabel
        {
            // Upper-cases with the invariant culture, so "desk" reads "DESK"; the field starts
            // null, so it must be set before the first read.
            get { return _resourceTypeLabel.ToUpperInvariant(); }
            set
            {
                _resourceTypeLabel = value;
                OnPropertyChanged("ResourceTypeLabel");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the null-conditional call makes this a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public async Task<bool> CheckServerStatus(string BaseURL)
        {
            bool isAvailable = false;

            try
            {                
                // ConfigureAwait(false) lets the continuation run off the UI thread; nothing
                // bindable is touched afterwards.
                isAvailable = await _client.CheckServerStatus(BaseURL).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any failure, including an unset _client, is logged to App Center and reported as
                // false.
                Crashes.TrackError(ex);
            }

            return isAvailable;
        }

        public async Task<bool> GetMobileSettings()
        {
            IsBusy = true;


            // Fixed key list sent in one request; several keys, such as the default booking type
            // and layout, are not read here and only reach callers through the stored list.
            List<string> localizationKeys = new List<string>() { "MobileGlobal_DefaultThemeColour", "MobileGlobal_DefaultCompanyLogo", "MobileGlobal_DefaultCompanyLogoThumbnail",
                                                                     "MobileGlobal_AllowedCodeScan","MobileGlobal_IsFeatureAllowed","Mobile_DefaultBookingType","Mobile_DefaultCapacity","Mobile_DefaultLayoutId"
                                                                     ,"Mobile_DefaultResourceTypeId","Mobile_chkDeskBookingTime","Mobile_dtFirstHalfStartTime","Mobile_dtFirstHalfEndTime","Mobile_dtSeondHalfStartTime"
                                                                     ,"Mobile_dtSeondHalfEndTime","Mobile_EnableFloorPlan","Mobile_FloorPlanWebApplicationURL","Mobile_DisplayAddOnPrice","MobileGlobal_Section1Colour",
                                                                     "MobileGlobal_Section2Colour","MobileGlobal_Section3Colour","MobileGlobal_Section4Colour","MobileGlobal_Section5Colour",
                                                                     "rbnEnableTenantDCFunctionality","Mobile_EnableColleagueSearchOnFloorPlan","Mobile_EnableSAMLSSO","Mobile_SAMLRedirectURL","MobileGlobal_DefaultCheckInTimeStart",
                                                                     "MobileGlobal_EnableRoomBooking","MobileGlobal_EnableDeskBooking","Mobile_IsTitleDisplayed","Mobile_TitleOption","Mobile_DefaultTitle","MobileGlobal_EnableCheckInCheckOut",
                                                                     "rbtnEnableRegions","rbtnDisableDynamicSearchonExternalVisitors","rbtnCompany","rbtnEmail","ddlMobileDefaultStatus","ddlMobileDefaultRequireAuthStatus","Mobile_AllDayVisibleOnSearch",
                                                                     "Mobile_AMVisibleOnSearch", "Mobile_PMVisibleOnSearch","Mobile_ChkSetDefault","rbtnEnableFavourites",
                                                                      "IsEmployeeBookingPortalIntegrationEnabled","MobileGlobal_ShowRegisterForgotPasswordOptions"};

            try
            {
                // Because of ConfigureAwait(false), the assignments below and the final IsBusy
                // change may run off the UI thread.
                List<AppSettings> appSettingsList = await _client.PostJsonAsync<object, List<AppSettings>>("/api/Setting", new 
                    {
                        Keys = localizationKeys
                    }).ConfigureAwait(false);

                if (appSettingsList != null)
                {
                    // Stored before the per-key reads below.
                    Models.Shared.Instance.AppSettingsList = appSettingsList;
                    string mobileGlobalDefaultCompanyLogo = AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_DefaultCompanyLogo");
                    string mobileGlobalDefaultThemeColour = AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_DefaultThemeColour");
                    string mobileGlobalSection1Colour = AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_Section1Colour");
                    string mobileGlobalSection2Colour = AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_Section2Colour");
                    string mobileGlobalSection3Colour = AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_Section3Colour");
                    string mobileGlobalSection4Colour = AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_Section4Colour");
                    string mobileGlobalSection5Colour = AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_Section5Colour");
                    string enableTenantDCFunctionality = AppSettingHelper.GetGlobalSettingValueByKey("rbnEnableTenantDCFunctionality");
                    string mobileEnableFloorPlan = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_EnableFloorPlan");
                    string mobileEnableColleagueSearchOnFloorPlan = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_EnableColleagueSearchOnFloorPlan");
                    string mobileEnableSAMLSSO = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_EnableSAMLSSO");
                    string mobileGlobalEnableRoomBooking = AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_EnableRoomBooking");
                    string mobileGlobalEnableDeskBooking = AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_EnableDeskBooking");
                    string mobileCheckInCheckOut = AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_EnableCheckInCheckOut");
                    string mobileGlobalEnableRegion = AppSettingHelper.GetGlobalSettingValueByKey("rbtnEnableRegions");
                    string mobileGlobalDynamicSearchExternalVisitors = AppSettingHelper.GetGlobalSettingValueByKey("rbtnDisableDynamicSearchonExternalVisitors");
                    string mobileGlobalValidateExternalAttendeeCompany = AppSettingHelper.GetGlobalSettingValueByKey("rbtnCompany");
                    string mobileGlobalValidExternalAttendeeEmail = AppSettingHelper.GetGlobalSettingValueByKey("rbtnEmail");
                    string mobileDefaultStatus = AppSettingHelper.GetGlobalSettingValueByKey("ddlMobileDefaultStatus");
                    string mobileDefaultRequireAuthStatus = AppSettingHelper.GetGlobalSettingValueByKey("ddlMobileDefaultRequireAuthStatus");
                    string mobileEnableFavourites = AppSettingHelper.GetGlobalSettingValueByKey("rbtnEnableFavourites");
                    string mobileIsEPStatusEnable = AppSettingHelper.GetGlobalSettingValueByKey("IsEmployeeBookingPortalIntegrationEnabled");
                    string isShowRegisterForgetPasswordButtonEnable = AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_ShowRegisterForgotPasswordOptions");
                    //Set Tenant DC enablibity to display search results for arrival rage based on multiple DCs
                    Models.Shared.Instance.IsTenantDCFunctionalityEnabled = !string.IsNullOrEmpty(enableTenantDCFunctionality) ? Convert.ToBoolean(enableTenantDCFunctionality) : false;

                    //For deskbooking "EnableFloorPlan"
                    Models.Shared.Instance.IsFloorPlanEnabled = !string.IsNullOrEmpty(mobileEnableFloorPlan) ? Convert.ToBoolean(mobileEnableFloorPlan) : false;
                    // Each flag follows one rule: empty or missing text gives the default,
                    // otherwise Convert.ToBoolean parses it case-insensitively, so "True" and
                    // "false" work but "1" throws FormatException, which the catch logs while
                    // leaving later flags and colours unassigned.
                    Models.Shared.Instance.IsEnableColleagueSearchOnFloorPlan = !string.IsNullOrEmpty(mobileEnableColleagueSearchOnFloorPlan) ? Convert.ToBoolean(mobileEnableColleagueSearchOnFloorPlan) : false;
                    Models.Shared.Instance.IsSAMLEnabled = !string.IsNullOrEmpty(mobileEnableSAMLSSO) ? Convert.ToBoolean(mobileEnableSAMLSSO) : false;
                    // Room booking, desk booking and check-in/out default to enabled when unset;
                    // every other flag here defaults to disabled.
                    Models.Shared.Instance.IsBookARoomEnabled = !string.IsNullOrEmpty(mobileGlobalEnableRoomBooking) ? Convert.ToBoolean(mobileGlobalEnableRoomBooking) : true;
                    Models.Shared.Instance.IsBookADeskEnabled = !string.IsNullOrEmpty(mobileGlobalEnableDeskBooking) ? Convert.ToBoolean(mobileGlobalEnableDeskBooking) : true;//default enabled
                    Models.Shared.Instance.IsEnableGlobalCheckInCheckOut = !string.IsNullOrEmpty(mobileCheckInCheckOut) ? Convert.ToBoolean(mobileCheckInCheckOut) : true;
                    Models.Shared.Instance.IsRegionEnabled = !string.IsNullOrEmpty(mobileGlobalEnableRegion) ? Convert.ToBoolean(mobileGlobalEnableRegion) : false;
                    Models.Shared.Instance.IsDisableDynamicSearchExternalVisitors = !string.IsNullOrEmpty(mobileGlobalDynamicSearchExternalVisitors) ? Convert.ToBoolean(mobileGlobalDynamicSearchExternalVisitors) : false;
                    Models.Shared.Instance.IsValidateExternalAttendeeCompany = !string.IsNullOrEmpty(mobileGlobalValidateExternalAttendeeCompany) ? Convert.ToBoolean(mobileGlobalValidateExternalAttendeeCompany) : false;
                    Models.Shared.Instance.IsValidateExternalAttendeeEmail = !string.IsNullOrEmpty(mobileGlobalValidExternalAttendeeEmail) ? Convert.ToBoolean(mobileGlobalValidExternalAttendeeEmail) : false;
                    // Status strings are copied as text; an empty value becomes string.Empty
                    // rather than null.
                    Models.Shared.Instance.DefaultBookingStatus = !string.IsNullOrEmpty(mobileDefaultStatus) ? mobileDefaultStatus : string.Empty;
                    Models.Shared.Instance.DefaultRequireAuthStatus = !string.IsNullOrEmpty(mobileDefaultRequireAuthStatus) ? mobileDefaultRequireAuthStatus : string.Empty;
                    Models.Shared.Instance.IsFavouriteEnable = !string.IsNullOrEmpty(mobileEnableFavourites) ? Convert.ToBoolean(mobileEnableFavourites) : false;
                    Models.Shared.Instance.IsEPStatusEnable = !string.IsNullOrEmpty(mobileIsEPStatusEnable) ? Convert.ToBoolean(mobileIsEPStatusEnable) : false;
                    Models.Shared.Instance.IsRegisterForgetPasswordButtonEnable = !string.IsNullOrEmpty(isShowRegisterForgetPasswordButtonEnable) ? Convert.ToBoolean(isShowRegisterForgetPasswordButtonEnable) : false;
                    // The logo URL is stored as received, even when empty; each colour below falls
                    // back to a fixed hex default.
                    Application.Current.Properties["ClientLogoUrl"] = mobileGlobalDefaultCompanyLogo;
                    // SetSVGReplaceMapValues reads this key and MobileGlobalSection3Colour on its
                    // next call.
                    Application.Current.Properties["ClientBackGroundColor"] = !string.IsNullOrEmpty(mobileGlobalDefaultThemeColour) ? mobileGlobalDefaultThemeColour : "#0e277b";
                    Application.Current.Properties["MobileGlobalSection1Colour"] = !string.IsNullOrEmpty(mobileGlobalSection1Colour) ? mobileGlobalSection1Colour : "#0e277b";
                    Application.Current.Properties["MobileGlobalSection2Colour"] = !string.IsNullOrEmpty(mobileGlobalSection2Colour) ? mobileGlobalSection2Colour : "#f5f5f5";
                    Application.Current.Properties["MobileGlobalSection3Colour"] = !string.IsNullOrEmpty(mobileGlobalSection3Colour) ? mobileGlobalSection3Colour : "#FFFFFF";
                    Application.Current.Properties["MobileGlobalSection4Colour"] = !string.IsNullOrEmpty(mobileGlobalSection4Colour) ? mobileGlobalSection4Colour : "#020c30";
                    Application.Current.Properties["MobileGlobalSection5Colour"] = !string.IsNullOrEmpty(mobileGlobalSection5Colour) ? mobileGlobalSection5Colour : "#009900";
                }
                else if (appSettingsList == null && IsFirstTimeNullCall)
                {
                    // Cleared before recursing so a second null reply falls through instead of
                    // looping; the inner call's result is returned directly and it resets IsBusy
                    // itself.
                    IsFirstTimeNullCall = false;
                    return await GetMobileSettings();
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Reached on success, after an exception and on a repeated null reply, so the true
            // result does not mean settings loaded.
            IsBusy = false;
            return true;
        }

        public async Task<bool> GetBookingItemStatus()
        {
            IsBusy = true;

            try
            {
                // Needs Shared.Instance.User set; a null user throws here and is only logged.
                List<BookingStatusModel> bookingstatuslist = await _client.PostJsonAsync<object, List<BookingStatusModel>>("/api/BookingItemStatus/ByCriteria", new
                {
                   LanguagePreference = Models.Shared.Instance.User.LanguagePreference
                })
                    .ConfigureAwait(false);

                if (bookingstatuslist != null)
                {
                    // A null reply leaves the previous status list in place.
                    Models.Shared.Instance.BookingStatusList = bookingstatuslist;
                   
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Returns true whether or not the list was fetched.
            IsBusy = false;
            return true;

        }

        public string GetCultureForFloorPlan()
        {
            // A blank preference and one missing from Translator.GetLanguages() both fall back to
            // "en".
            if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.User.LanguagePreference))
            {
                if (Translator.GetLanguages().TryGetValue(Models.Shared.Instance.User.LanguagePreference, out string floorPlanLanguage))
                {
                    Console.WriteLine(floorPlanLanguage);
                    return floorPlanLanguage;
                }
                return "en";
            }
            return "en";
        }




        public string GetLongFormatDate(DateTime bookingDate)
        {
            try
            {
                // CreateSpecificCulture throws for an unknown culture name and a missing user
                // throws on access; both land in the catch and yield an empty string.
                string longDate = bookingDate.ToString("D", CultureInfo.CreateSpecificCulture(Models.Shared.Instance.User.LanguagePreference));
                string dayOfWeek = bookingDate.ToString("dddd", CultureInfo.CreateSpecificCulture(Models.Shared.Instance.User.LanguagePreference));
                // IndexOf returns -1 when the weekday is absent, which is why the Contains check
                // below guards its use.
                var indexOfDayName = longDate.IndexOf(dayOfWeek);
                var dayNameLength = dayOfWeek.Length;
                string longFormatDate = "";
                string comaChar = ",";

                if (longDate.Contains(dayOfWeek))
                {
                    // Some "D" patterns end with the weekday name, so check that a character
                    // follows it before indexing.
                    if (dayNameLength + indexOfDayName < longDate.Length && longDate[dayNameLength + indexOfDayName].ToString().Equals(comaChar))
                    {
                        // Removes the weekday and the comma right after it but keeps the following
                        // space, so "Monday, …" becomes " …".
                        longFormatDate = longDate.Remove(indexOfDayName, dayNameLength + 1);
                    }
                    else
                    {
                        // A weekday without a following comma is removed alone; adjoining spaces
                        // stay.
                        longFormatDate = longDate.Remove(indexOfDayName, dayNameLength);
                    }
                }
                else
                {
                    longFormatDate = longDate;
                }

                return longFormatDate;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return string.Empty;
            }
        }

        public async Task<bool> GetWebAppVersion(string BaseURL)
        {
            IsBusy = true;
            // Reset first so a failed or null reply leaves the flag false rather than a value from
            // an earlier call.
            Models.Shared.Instance.IsBaseVersionEqualOrGreater_V8 = false; //Before base version check make default false;
            try
            {
                VersionInfo versionInfo = await _client.GetWebAppVersion<VersionInfo>(BaseURL).ConfigureAwait(false);

                if (versionInfo != null)
                {
                    Models.Shared.Instance.WebAppVersion = versionInfo.WebAppVersion;
                     // System.Version parsing throws on text such as "8" or "8.x"; the catch then
                     // leaves the flag false.
                     Currentversion = new Version(versionInfo.WebAppVersion);

                    BaseVersion_V8 = new Version(GeneralConstants.WebAppVersion_V8);

                    // Comparison is per component and an absent component ranks below zero, so
                    // "8.0" is less than "8.0.0".
                    if (Currentversion >= BaseVersion_V8)
                    {
                        Models.Shared.Instance.IsBaseVersionEqualOrGreater_V8 = true;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            // Always returns true; callers read the outcome from
            // Shared.Instance.IsBaseVersionEqualOrGreater_V8.
            IsBusy = false;
            return true;
        }

        public string GetTime(DateTime dateTime, TimeSpan time)
        {
            // Adds the time to midnight of the given date; a span of 25 hours rolls into the next
            // day and prints as 01:00.
            var dt = dateTime.Date + time;
            //Check device time format
            if (Models.Shared.Instance.Is24HourFormat == false)
            {
                // 12-hour form with a designator, e.g. 13:30 becomes "01:30 PM" under an English
                // culture; no culture is passed, so the current one supplies the designator text.
                return dt.ToString("hh:mm tt"); ;
            }
            else
            {
                // 24-hour form, e.g. 13:30 stays "13:30".
                return dt.ToString("HH:mm");
            }
        }

    }
}
