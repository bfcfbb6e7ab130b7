/*
 * Backs the booking search screen: it holds the user's search criteria (region, property, resource
 * type, area, neighbourhood, layout, date, start and end time, attendees), fetches option lists
 * and per-property settings through the API helper, and writes some of the results into
 * Shared.Instance for other screens. The constructor seeds the date and a start/end slot from the
 * current time in the user's time zone, picking the rounding rule by comparing
 * Shared.Instance.WebAppVersion with the property-time-zone version constant. Setting StartTime
 * recomputes SelectedPropertyLocalTimeText, the chosen time shown in the property's zone. The API
 * methods catch exceptions, report them to App Center Crashes and hand back a fallback value
 * instead of throwing. Several read SelectedPropertyId or SelectedResourceTypeId, so those must be
 * set before they are called.
 */
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.Utilities;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TimeZoneConverter;
using Xamarin.Forms;
using Layout = ELBEREN.Models.Layout;
using Version = System.Version;

namespace ELBEREN.ViewModels
{
    /// <summary>
    /// Search View Model
    /// </summary>
    public class SearchViewModel : BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Read-only label texts taken straight from GeneralConstants; each getter is evaluated
        /// when read, so nothing is cached here.
        /// </summary>
        public string CancelText => GeneralConstants.CANCEL;
        public string SearchColleagueText => GeneralConstants.SEARCH_COLLEAGUE;
        public string RegionText => GeneralConstants.REGION;
        public string LocationText => GeneralConstants.LOCATION;
        public string ResourceTypeText => GeneralConstants.RESOURCE_TYPE;
        public string AreaText => GeneralConstants.AREA;
        public string NeighbourhoodText => GeneralConstants.NEIGHBORHOOD;
        public string LayoutText => GeneralConstants.LAYOUT;
        public string DateText => GeneralConstants.DATE;
        public string TimeText => GeneralConstants.TIME;
        public string FullHalfDayText => GeneralConstants.FULL_HALF_DAY;
        public string CapactityText => GeneralConstants.CAPACITY;
        public string SearchHereText => GeneralConstants.SEARCH_HERE;
        public string SearchText => GeneralConstants.CAP_FIND;
        /// <summary>
        /// Picks the title by Shared.Instance.IsDesk at the moment of reading, so a later change of
        /// IsDesk is reflected only when a binding re-reads this property.
        /// </summary>
        public string PageTitleText => Shared.Instance.IsDesk ? GeneralConstants.CAP_AVAILABILITYSEARCH : GeneralConstants.CAP_SEARCHCRITERIA;

        /// <summary>
        /// Option lists and selected ids are plain auto-properties that raise no change
        /// notification, so a bound view sees a reassigned value only when it reads the property
        /// again.
        /// </summary>
        public List<Property> PropertyList { get; set; }
        public List<Property> AllRegionPropertyList { get; set; }
        public List<ResourceType> ResourceTypeList { get; set; }
        public List<Area> AreaList { get; set; }
        public List<Neighborhood> NeighborhoodList { get; set; }
        public List<Layout> LayoutList { get; set; }
        public string SelectedRegionId { get; set; }
        public string SelectedPropertyId { get; set; }
        public string SelectedResourceTypeId { get; set; }
        public string SelectedAreaId { get; set; }
        public string SelectedNeighborhoodId { get; set; }
        public string SelectedLayoutId { get; set; }

        /// <summary>
        /// Keys for TimeOptions; each is paired with its display label from GeneralConstants in the
        /// constructor, so code can compare against the key while the view shows the label.
        /// </summary>
        public const string FullDayKey = "Full Day";
        public const string SecondHalfKey = "Second Half";
        public const string FirstHalfKey = "First Half";
        public List<KeyValuePair<string, string>> TimeOptions { get; set; }

        /// <summary>
        /// Date part of the search; the constructor sets it to the user's local date, moved forward
        /// a day when the start slot has wrapped past midnight.
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Windows time zone id of the chosen property; the constructor defaults it to the user's
        /// own zone, and the StartTime setter converts it to an IANA id before lookup.
        /// </summary>
        public string SelectedPropertyTimeZone { get; set; }
        /// <summary>
        /// The user's current wall-clock time, taken from Shared.Instance.UserSpecificDateTime in
        /// the constructor and used to derive StartDate and the initial slot.
        /// </summary>
        private DateTime localdatetime { get; set; }
        private TimeSpan _startTime;
        /// <summary>
        /// The setter reads StartDate and SelectedPropertyTimeZone, so both should be set before
        /// StartTime for the property-local text to reflect the chosen day and property.
        /// </summary>
        public TimeSpan StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                // Combines the search date with the new time of day; this wall-clock value in the
                // user's zone is what both branches below convert.
                var selectedStartDateTime = StartDate.Add(_startTime);
                // With no web app version known, the local-time text is left unchanged and only
                // the change notification is raised.
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    // System.Version parses dotted numbers, so the comparison is numeric per
                    // component; a value that is not in that format throws here.
                    var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                    var v9100 = new Version(GeneralConstants.AppVersion_V9100); // Property level timezone version
                    if (webAppVersion >= v9100)  // Property level timezone version
                    {
                        // TZConvert maps the Windows id to an IANA id using the "001" territory,
                        // the form FindSystemTimeZoneById accepts on the mobile platforms; the
                        // zone found is also stored in Shared.Instance for other screens.
                        var selectedPropertyTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TZConvert.WindowsToIana(SelectedPropertyTimeZone, "001"));
                        Shared.Instance.SelectedPropertyTimeZone = selectedPropertyTimeZone;
                        // Converts the chosen time from the user's zone to the property's zone,
                        // passing the zones by display name; the converted LocalDateTime is then
                        // formatted.
                        var selectedDatetime = DependencyService.Get<IDeviceInfoService>().ConvertSourcetoDesitationTime(selectedStartDateTime, selectedPropertyTimeZone?.DisplayName, Shared.Instance.UserSpecificTimeZoneInfo?.DisplayName);
                        var localTime = selectedDatetime.LocalDateTime;
                        // The text is shown only when the user's zone differs from
                        // Shared.Instance.TimeZone; otherwise it is empty. The format follows the
                        // 24-hour setting, e.g. 14:30 or 02:30 PM, followed by the property-time
                        // suffix.
                        SelectedPropertyLocalTimeText = Shared.Instance.UserSpecificTimeZone != Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ?
                                                        localTime.ToString("HH:mm", CultureInfo.DefaultThreadCurrentCulture) + GeneralConstants.LocalTimeAtProperty :
                                                        localTime.ToString("hh:mm tt", CultureInfo.DefaultThreadCurrentCulture) + GeneralConstants.LocalTimeAtProperty : "";
                    }
                    else  // Older versions
                    {
                        // Older servers: the time is marked Unspecified so it is read as
                        // wall-clock time in the user's zone, converted to UTC, then to the
                        // property's zone via GetLocalTime, whose second tuple item is discarded.
                        var utcStartDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(selectedStartDateTime, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);
                        (DateTime SelectedPropertyLocalDateTime, _) = DependencyService.Get<IDeviceInfoService>().GetLocalTime(utcStartDateTime, SelectedPropertyTimeZone);
                        // Same visibility and format rule as the newer branch, but formatted with
                        // the current culture and the older suffix constant.
                        SelectedPropertyLocalTimeText = Shared.Instance.UserSpecificTimeZone != Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ?
                                                        SelectedPropertyLocalDateTime.ToString("HH:mm") + GeneralConstants.LocalTimeAtProperty1 :
                                                        SelectedPropertyLocalDateTime.ToString("hh:mm tt") + GeneralConstants.LocalTimeAtProperty1 : "";
                    }
                }
                OnPropertyChanged(nameof(StartTime));
            }
        }
        private TimeSpan _endTime;
        public TimeSpan EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value;
                OnPropertyChanged(nameof(EndTime));
            }
        }
        private string _localTimeText;
        /// <summary>
        /// Text shown next to the time picker with the start time in the property's zone; written
        /// only by the StartTime setter.
        /// </summary>
        public string SelectedPropertyLocalTimeText
        {
            get => _localTimeText;
            set { _localTimeText = value; OnPropertyChanged(nameof(SelectedPropertyLocalTimeText)); }
        }

        /// <summary>
        /// Attendee count used as the capacity criterion, starting at 1.
        /// </summary>
        private int _attendees = 1;
        public int Attendees
        {
            get => _attendees;
            set
            {
                _attendees = value;
                OnPropertyChanged(nameof(Attendees));
            }
        }

        /// <summary>
        /// Set false while GetPropertySettings runs and true once both settings calls have
        /// finished, so callers can tell whether the rules for SelectedPropertyId are in place.
        /// </summary>
        public bool IsSettingsLoaded { get; set; }
        public SearchViewModel(IApiHelper apiHelper)
        {
            // Recomputes the user's current time from UTC now in their zone and stores it in
            // Shared.Instance, so this constructor also refreshes that shared value for other
            // screens.
            Shared.Instance.UserSpecificDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
            SelectedPropertyTimeZone = Shared.Instance.UserSpecificTimeZone;
            _client = apiHelper;
            localdatetime = Shared.Instance.UserSpecificDateTime;
            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                var v9100 = new Version(GeneralConstants.AppVersion_V9100); // Property level timezone version
                if (webAppVersion >= v9100)  // Property level timezone version
                {
                    // Newer servers round up to the next whole hour with wrap-around; e.g. at
                    // 23:35 the slot is 00:00-01:00, and since 00:00 is earlier than 23:35 the
                    // date is moved to the next day.
                    var (startTime, endTime) = GetClosestPossibleTime(localdatetime);
                    if (startTime < localdatetime.TimeOfDay)
                    {
                        localdatetime = localdatetime.AddDays(1);
                    }
                    StartTime = startTime;
                    EndTime = endTime;
                }
                else // Older Versions
                {
                    // Older servers start at the next hour and end one hour later, but clamp at
                    // 23:00; e.g. 14:40 gives 15:00-16:00, 22:10 gives 23:00-23:00 after the end
                    // clamp, and 23:10 gives 23:00-23:00.
                    StartTime = localdatetime.Hour + 1 <= 23 ? new TimeSpan(localdatetime.Hour + 1, 0, 0) : new TimeSpan(localdatetime.Hour, 0, 0);
                    EndTime = (StartTime.TotalHours + 1 <= 23) ? new TimeSpan(StartTime.Hours + 1, 0, 0) : new TimeSpan(StartTime.Hours, 0, 0);
                }
            }

            // Set after the slot so that a day added above for a wrapped slot carries into the
            // search date.
            StartDate = localdatetime.Date;
            ResourceTypeLabel = Shared.Instance.ResourceLabel;
            //Time Options Dependency propery binding
            TimeOptions = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(FullDayKey, GeneralConstants.FULL_DAY),
                new KeyValuePair<string, string>(FirstHalfKey, GeneralConstants.FIRST_HALF),
                new KeyValuePair<string, string>(SecondHalfKey, GeneralConstants.SECOND_HALF),
            };
        }

        /// <summary>
        /// minutes / 60 is integer division and is zero for any minute 0-59, so the result is the
        /// truncated hour plus one; e.g. 9:00 and 9:59 both give 10:00, and 23:20 gives 00:00 of
        /// the next day because AddHours rolls the date.
        /// </summary>
        public static DateTime GetClosestPossibleDateTime(DateTime dateTime)
        {
            int hour = dateTime.Hour;
            int minutes = dateTime.Minute;
            hour = hour + (minutes / 60);
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour, 0, 0).AddHours(1);
        }

        /// <summary>
        /// Method gets closest possible start and end time to the current time eg. 9:18 AM -> 10 AM-11 AM, 9 AM -> 9 AM-10 AM, 11:35 PM -> 12 AM-1 AM
        /// The hour wraps around so that a time in the last hour of the day gives 00:00-01:00 instead of an invalid time
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns>Tuple with start and end time</returns>
        public (TimeSpan, TimeSpan) GetClosestPossibleTime(DateTime dateTime)
        {
            int hour = dateTime.Hour;
            int minutes = dateTime.Minute;
            // Seconds are not looked at, so 9:00:30 gives a 9:00 start just like 9:00:00.
            hour = (hour + (minutes > 0 ? 1 : 0)) % 24; // Add 1 hour if minutes > 0, wrap around if needed
            var startTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour, 0, 0);
            var endTime = startTime.AddHours(1);
            // Both values are rebuilt from the DateTime hour and minute, so a 23:00 start gives an
            // end of 01:00-less-a-day, i.e. 00:00, rather than a 24-hour TimeSpan.
            return (TimeSpan.FromHours(startTime.Hour).Add(TimeSpan.FromMinutes(startTime.Minute)), TimeSpan.FromHours(endTime.Hour).Add(TimeSpan.FromMinutes(endTime.Minute)));
        }

        /// <summary>
        /// Builds the search heading from the user's language and the resource label; both are
        /// lower-cased for matching, so neither may be null, and any label without a special
        /// wording gets the generic search prefix plus the label.
        /// </summary>
        private string GetSearchTitle()
        {
            switch (Shared.Instance.User.LanguagePreference.ToLower())
            {
                case "fr-ca":
                    {
                        // Only the desk label gets a language-specific wording in French; other
                        // labels fall through to the generic pattern.
                        if (ResourceTypeLabel.ToLower() == "pupitre")
                        {
                            return GeneralConstants.CAP_SEARCH + " POSTE DE TRAVAIL";
                        }
                        else
                        {
                            return GeneralConstants.CAP_SEARCH + " " + ResourceTypeLabel;
                        }
                    }
                case "fr-fr":
                    {
                        if (ResourceTypeLabel.ToLower() == "pupitre")
                        {
                            return GeneralConstants.CAP_SEARCH + " UN BUREAU";
                        }
                        else
                        {
                            return GeneralConstants.CAP_SEARCH + " " + ResourceTypeLabel;
                        }
                    }
                // The three German locales share one branch; desk and room labels get compound
                // words, everything else the generic pattern.
                case "de-ch":
                case "de-at":
                case "de-de":
                    {
                        if (ResourceTypeLabel.ToLower() == "schreibtisch")
                        {
                            return "Schreibtischsuche";
                        }
                        else if (ResourceTypeLabel.ToLower() == "raum")
                        {
                            return "Raumsuche";
                        }
                        else
                        {
                            return GeneralConstants.CAP_SEARCH + " " + ResourceTypeLabel;
                        }
                    }
                case "it-ch":
                case "it-it":
                    {
                        if (ResourceTypeLabel.ToLower() == "camera")
                        {
                            return "TROVA UNA SALA";
                        }
                        else
                        {
                            return GeneralConstants.CAP_SEARCH + " " + ResourceTypeLabel;
                        }
                    }
                default: return GeneralConstants.CAP_SEARCH + " " + ResourceTypeLabel;
            }
        }

        /// <summary>
        /// Method to get Resource Type
        /// </summary>
        /// <param name="propertyID"></param>
        /// <returns>List of Resource Type</returns>
        public async Task<List<ResourceType>> GetResourceTypes(string propertyID)
        {
            // Stays null on a null response or an exception, so callers must handle a null list
            // rather than an empty one.
            List<ResourceType> resourceTypeResult = null;
            //loading Resource Type List
            IsBusy = true;
            try
            {
                resourceTypeResult = await _client.PostJsonAsync<object, List<ResourceType>>("/api/ResourceType/GetResourceTypeListByPropertyIdRoleId",
                    new
                    {
                        PropertyId = propertyID,
                        LoggedInRoleId = Shared.Instance.User.RoleId,
                        LanguagePreference = Shared.Instance.User.LanguagePreference
                    }).ConfigureAwait(false);
                // When not reached from the bookings-to-services flow, only types whose SpaceType
                // matches Shared.Instance.SpaceTypeId are returned; in that flow the whole list is
                // returned.
                if (resourceTypeResult != null && !Shared.Instance.IsMyBookingsToServices)
                {
                    return resourceTypeResult.Where(r => r.SpaceType == Shared.Instance.SpaceTypeId).ToList();
                }
                else if (resourceTypeResult != null && Shared.Instance.IsMyBookingsToServices)
                {
                    return resourceTypeResult.ToList();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Runs even when the return inside the try is taken, so IsBusy is always cleared.
                IsBusy = false;
            }
            return null;
        }
        /// <summary>
        /// Method to get Property BasedSettings
        /// </summary>
        /// <param name="propertyId"></param>
        /// <returns></returns>
        public async Task<bool> GetPropertyBasedSettings(string propertyId)
        {
            IsBusy = true;
            try
            {
                // Does nothing unless a property id is given and app settings have been loaded;
                // the method still returns true in that case.
                if (!string.IsNullOrEmpty(propertyId) && Shared.Instance.AppSettingsList != null && Shared.Instance.AppSettingsList.Any())
                {
                    ArrayList settingIdList = new ArrayList();
                    foreach (var item in Shared.Instance.AppSettingsList)
                    {
                        // Null entries and entries with an empty SettingId are skipped so the
                        // request carries only real ids.
                        if (item != null && !string.IsNullOrEmpty(item.SettingId))
                        {
                            settingIdList.Add(item.SettingId);
                        }
                    }
                    List<PropertySettings> propertySettingsResult = await _client.PostJsonAsync<object, List<PropertySettings>>("/api/PropertySetting",
                        new
                        {
                            PropertyId = propertyId,
                            SettingIdList = settingIdList
                        }).ConfigureAwait(false);

                    // A null response leaves the previously stored property settings in place.
                    if (propertySettingsResult != null)
                    {
                        Shared.Instance.PropertySettings = propertySettingsResult;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            // Returns true whether or not the request succeeded; failures are visible only through
            // Crashes.
            return true;
        }
        /// <summary>
        /// Method to get Location
        /// </summary>
        /// <returns></returns>
        public async Task<List<Property>> GetLocation()
        {
            List<Property> propertyResult = new List<Property>();
            IsBusy = true;
            try
            {
                // The result replaces the initial empty list, so a null response is returned as
                // null; only an exception leaves the empty list.
                propertyResult = await _client.PostJsonAsync<object, List<Property>>("/api/PropertyInfo/GetPropertyInfoListByRole"
                                       , new
                                       {
                                           RoleId = Shared.Instance.User.RoleId,
                                           IsMobile = true
                                       }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            return propertyResult;
        }
        /// <summary>
        /// Method to get Area
        /// </summary>
        /// <returns></returns>
        public async Task<List<Area>> GetArea()
        {
            List<Area> areaList = new List<Area>();
            IsBusy = true;
            try
            {
                // Requests active areas of the selected property with isDesk false.
                var areaResult = await _client.PostJsonAsync<object, List<Area>>("/api/Area",
                                       new
                                       {
                                           PropertyId = SelectedPropertyId,
                                           Isactive = true,
                                           isDesk = false
                                       }).ConfigureAwait(false);
                if (areaResult == null)
                {
                    areaResult = new List<Area>();
                }
                // Name.ToString() throws on a null name; the exception is caught below and the
                // list built so far is returned, which at that point is still empty.
                var sortedAreaNames = areaResult.Select(i => i.Name.ToString()).ToArray();
                Array.Sort(sortedAreaNames, new AlphanumComparator());
                // Bind area array
                string[,] areaRows = new string[areaResult.Count, 2];
                bool[] usedArea = new bool[areaResult.Count];
                for (int i = 0; i < sortedAreaNames.Length; i++)
                {
                    for (int j = 0; j < areaResult.Count; j++)
                    {
                        // Each row takes the first area of its name not yet used, so areas that
                        // share a name keep their own ids.
                        if (!usedArea[j] && sortedAreaNames[i] == areaResult[j].Name)
                        {
                            areaRows[i, 0] = areaResult[j].Name;
                            areaRows[i, 1] = areaResult[j].AreaId;
                            usedArea[j] = true;
                            break;
                        }
                    }
                }
                // Length of a two-column array is twice the row count, so this visits each row
                // once; inserting at i appends in sorted order.
                for (int i = 0; i < areaRows.Length / 2; i++)
                {
                    areaList.Insert(i, new Area
                    {
                        AreaId = areaRows[i, 1],
                        Name = areaRows[i, 0]
                    });
                }
                // A placeholder with an empty id is put first, so the list is never empty after a
                // successful call and index 0 means no area chosen.
                areaList.Insert(0, new Area { AreaId = "", Name = GeneralConstants.AREA });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            return areaList;
        }
        /// <summary>
        /// Method to get Neigborhood
        /// </summary>
        /// <returns></returns>
        public async Task<List<Neighborhood>> GetNeighborhood()
        {
            List<Neighborhood> neighborhoodList = new List<Neighborhood>();
            //loading Neighborhood List
            IsBusy = true;
            try
            {
                // Fetched with GET and without a property filter; only active entries are kept,
                // and a null or empty response leaves the empty list.
                var neighborhoodResult = await _client.GetJsonAsync<List<Neighborhood>>("/api/Neighbourhood/GetNeighbourhoodInfoList").ConfigureAwait(false);
                if (neighborhoodResult != null && neighborhoodResult.Any())
                {
                    neighborhoodList = neighborhoodResult.Where(x => x.IsActive == true).ToList();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            IsBusy = false;
            return neighborhoodList;
        }

        /// <summary>
        /// Method to get Layout
        /// </summary>
        /// <returns></returns>
        public async Task<List<Layout>> GetLayout()
        {
            List<Layout> layoutList = new List<Layout>();
            //loading Layout List
            IsBusy = true;
            try
            {
                // Depends on SelectedPropertyId and SelectedResourceTypeId being set first; a null
                // response is returned as null.
                layoutList = await _client.PostJsonAsync<object, List<Layout>>("/api/ResourceTypeAttribute/GetResourceTypeAttributeListByPropertyIdResourceTypeId",
                                       new
                                       {
                                           PropertyId = SelectedPropertyId,
                                           ResourceType = SelectedResourceTypeId,
                                           LanguagePreference = Shared.Instance.User.LanguagePreference
                                       }).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            IsBusy = false;
            return layoutList;
        }

        /// <summary>
        /// Method to get SearchAppUser
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public async Task<List<SearchUser>> SearchAppUser(string searchText)
        {
            // Does not touch IsBusy, so a type-ahead search does not drive the busy indicator.
            List<SearchUser> users = new List<SearchUser>();
            try
            {
                users = await _client.PostJsonAsync<object, List<SearchUser>>("/api/AppUser/SearchAppUsers",
                                       new
                                       {
                                           IsActive = false,                                           
                                           Name = searchText,                                           
                                       }).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            if (users == null)
            {
                users = new List<SearchUser>();
            }
            // Caps the result at 20 users; a list of exactly 20 is returned unchanged.
            if (users.Count > 19)
            {
                users = users.Take(20).ToList();
            }
            return users;
        }
        public async Task<List<ColleagueSearch>> ColleagueBookingItemSearch(string userId)
        {
            List<ColleagueSearch> users = new List<ColleagueSearch>();
            try
            {
                // Both bounds are built from StartDate in the user's zone and converted to UTC;
                // when EndTime is earlier than StartTime the end is moved to the next day, e.g.
                // 22:00-01:00 ends at 01:00 the following day.
                users = await _client.PostJsonAsync<object, List<ColleagueSearch>>("/api/Booking/ColleagueBookingItemSearch",
                                       new
                                       {
                                           StartDate = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(StartDate.Add(StartTime), DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo),
                                           EndDate = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(StartDate.Add(EndTime < StartTime ? EndTime.Add(TimeSpan.FromDays(1)) : EndTime), DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo),
                                           UserId = userId,
                                           PropertyId = SelectedPropertyId
                                       }).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            if (users == null)
            {
                users = new List<ColleagueSearch>();
            }
            return users;
        }

        /// <summary>
        /// Runs the rule and holiday loads one after the other for SelectedPropertyId; each
        /// swallows its own failures, so this always ends with IsSettingsLoaded true and returns
        /// true.
        /// </summary>
        public async Task<bool> GetPropertySettings()
        {
            IsSettingsLoaded = false;
            await GetBRESettings();
            await GetHolidays();
            IsSettingsLoaded = true;
            return true;
        }

        public async Task<bool> GetBRESettings()
        {
            IsBusy = true;
            try
            {
                // Asks for a fixed set of rule controls by id; each value is read below by
                // matching ControlId, and a missing control makes FirstOrDefault return null so
                // reading Value throws, is caught, and leaves Shared.Instance.BRESetting as it
                // was.
                List<Setting> breSettingResult = await _client.PostJsonAsync<object, List<Setting>>("/api/BreSettings",
                                       new
                                       {
                                           PropertyId = SelectedPropertyId,
                                           SettingIds = new List<string>()
                                            {"rbtnAllowZeroQuantAddon", "ddlweekendHoursCutoffRule",
                                            "rdbOfficeHourBookingAllowed", "dtpickStartInUTC",
                                            "dtpickEndInUTC", "txtOfficeExtentedHours",
                                            "rbtnCurrentDayBookingYesNo", "dtCurrentDayBookingFrom",
                                            "dtCurrentDayBookingTo", "rbtnAllowFutureBkgRestriction",
                                            "txtNoOfDaysRestrict", "rbtnAllowBkgInHolidayAndWeekend",
                                            "chkWeekends", "txtResourceTypeFBL","radNotMoreThanCovers","radWarnIfMoreThanCovers" }
                                       }).ConfigureAwait(false);
                BRESetting breSetting = new BRESetting();
                breSetting.Allowed0QuantityAddon = Convert.ToBoolean(breSettingResult.FirstOrDefault(s => s.ControlId == "rbtnAllowZeroQuantAddon").Value);
                // Enum.Parse accepts either a day name or its number. The next three days follow
                // by wrapping modulo 7; e.g. Friday (5) gives Saturday and Sunday as weekend days
                // and Monday as the week start.
                breSetting.WeekEndStartDay = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), breSettingResult.FirstOrDefault(s => s.ControlId == "ddlweekendHoursCutoffRule").Value);
                breSetting.WeekEndDay1 = (DayOfWeek)(((int)breSetting.WeekEndStartDay + 1) % 7);
                breSetting.WeekEndDay2 = (DayOfWeek)(((int)breSetting.WeekEndStartDay + 2) % 7);
                breSetting.WeekStartDay = (DayOfWeek)(((int)breSetting.WeekEndStartDay + 3) % 7);

                // The setting stores whether booking is allowed, so the restriction flag is its
                // negation.
                breSetting.RestrictBookingOnWeekEndsHoliday = !Convert.ToBoolean(breSettingResult.FirstOrDefault(s => s.ControlId == "rbtnAllowBkgInHolidayAndWeekend").Value);

                if (breSetting.RestrictBookingOnWeekEndsHoliday)
                {
                    var weekendList = breSettingResult.FirstOrDefault(s => s.ControlId == "chkWeekends").Value;
                    if (!string.IsNullOrWhiteSpace(weekendList))
                    {
                        // The weekend list is colon-separated day numbers reduced modulo 7, so
                        // "6:7" gives Saturday and Sunday; a blank list leaves WeekEnds unset.
                        breSetting.WeekEnds = weekendList.Split(':').Select(d => (DayOfWeek)(Convert.ToInt16(d) % 7)).ToList();
                    };
                }

                breSetting.NotMoreThanCovers = Convert.ToBoolean(breSettingResult.FirstOrDefault(s => s.ControlId == "radNotMoreThanCovers").Value);
                breSetting.WarnIfMoreThanCovers = Convert.ToBoolean(breSettingResult.FirstOrDefault(s => s.ControlId == "radWarnIfMoreThanCovers").Value);

                // Booking hours are restricted when office-hours booking is not allowed; the
                // window is only parsed in that case.
                breSetting.RestrictBookingHrs = !Convert.ToBoolean(breSettingResult.FirstOrDefault(s => s.ControlId == "rdbOfficeHourBookingAllowed").Value);
                if (breSetting.RestrictBookingHrs)
                {
                    breSetting.BusinessStartTime = DateTime.Parse(breSettingResult.FirstOrDefault(s => s.ControlId == "dtpickStartInUTC").Value).TimeOfDay;
                    breSetting.ExtendedHrs = Convert.ToInt32(breSettingResult.FirstOrDefault(s => s.ControlId == "txtOfficeExtentedHours").Value);
                    // Extended hours are added to the end before taking TimeOfDay, so 18:00 plus 2
                    // gives 20:00, while 23:00 plus 2 wraps to 01:00.
                    breSetting.BusinessEndTime = DateTime.Parse(breSettingResult.FirstOrDefault(s => s.ControlId == "dtpickEndInUTC").Value).AddHours(breSetting.ExtendedHrs).TimeOfDay;
                }
                breSetting.CurrentDayBookingOnly = Convert.ToBoolean(breSettingResult.FirstOrDefault(s => s.ControlId == "rbtnCurrentDayBookingYesNo").Value);
                // The same-day window is parsed only when current-day booking is switched on.
                if (breSetting.CurrentDayBookingOnly)
                {
                    breSetting.CurrentDayStartTime = DateTime.Parse(breSettingResult.FirstOrDefault(s => s.ControlId == "dtCurrentDayBookingFrom").Value).TimeOfDay;
                    breSetting.CurrentDayEndTime = DateTime.Parse(breSettingResult.FirstOrDefault(s => s.ControlId == "dtCurrentDayBookingTo").Value).TimeOfDay;
                }
                breSetting.FutureBookingRestriction = Convert.ToBoolean(breSettingResult.FirstOrDefault(s => s.ControlId == "rbtnAllowFutureBkgRestriction").Value);
                if (breSetting.FutureBookingRestriction)
                {
                    // Servers at V8 or above supply one restriction entry per matching control,
                    // all kept as a list; older servers supply a single day count.
                    if (Shared.Instance.IsBaseVersionEqualOrGreater_V8)
                    {
                        breSetting.FutureBookingRestrictionList = breSettingResult.Where(s => s.ControlId == "txtResourceTypeFBL").ToList();
                    }
                    else
                    {
                        breSetting.FutureBookingDays = Convert.ToInt16(breSettingResult.FirstOrDefault(s => s.ControlId == "txtNoOfDaysRestrict").Value);
                    }
                }
                // Stored only after every read above has succeeded, so a partial rule set is never
                // published.
                Shared.Instance.BRESetting = breSetting;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            IsBusy = false;
            return true;
        }
        private async Task<bool> GetHolidays()
        {
            IsBusy = true;
            // Cleared before the call, so a failed request leaves no holiday list rather than one
            // from a previously selected property.
            Shared.Instance.HolidayList = null;
            try
            {
                List<Holiday> result = await _client.PostJsonAsync<object, List<Holiday>>("/api/WorkingNonWorking",
                                    new
                                    {
                                        PropertyId = SelectedPropertyId,
                                        IsActive = true
                                    }).ConfigureAwait(false);

                Shared.Instance.HolidayList = result;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            IsBusy = false;
            return true;
        }

        /// <summary>
        /// Loads the min and max duration for the default booking type named by the global setting,
        /// for the given property rather than SelectedPropertyId.
        /// </summary>
        public async Task<bool> GetBookingTypeDuration(string propertyId)
        {
            try
            {
                string bookingType = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_DefaultBookingType");
                var postObj = new
                {
                    IsActive = true,
                    BookingTypeName = bookingType,
                    PropertyId = propertyId,
                };
                var result = await _client.PostJsonAsync<object, List<BookingTypeDuration>>("/api/BookingTypeDuartion/GetBookingTypeDuration", postObj).ConfigureAwait(false);
                // Only the first returned entry is used; its name is stored along with the limits.
                if (result != null && result.Count > 0)
                {
                    Shared.Instance.BookingTypeName = result[0].BookingTypeName;
                    Shared.Instance.BookingTypeDurationMin = result[0].Min;
                    Shared.Instance.BookingTypeDurationMax = result[0].Max;
                }
                else
                {
                    // With no match the limits fall back to 0 and BookingTypeName keeps its
                    // earlier value.
                    Shared.Instance.BookingTypeDurationMin = 0;
                    Shared.Instance.BookingTypeDurationMax = 0;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Shared.Instance.BookingTypeDurationMin = 0;
                Shared.Instance.BookingTypeDurationMax = 0;
                // The only method here that reports failure through its result: false after an
                // exception, true otherwise.
                return false;
            }
            return true;
        }
    }
}
