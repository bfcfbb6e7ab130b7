/*
 * Backs a search-results screen that lists bookable resources free during the user's chosen time
 * window. The constructor builds the window from the shared search criteria, then queues two
 * main-thread loads: one for the available resources and one for the dynamic filters. A refresh
 * command repeats the resource load. Resources returned by the server are dropped if they are
 * blocked during the window, then sorted, and the first ten are exposed for display. Further async
 * checks for a single resource go through the same API client: coupons, time-frame rules, Exchange
 * free/busy, add-ons, role permissions and chargeback. Several of them write their results into
 * the shared singleton state.
 */
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Models.ExchangeResource;
using ELBEREN.Services;
using ELBEREN.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Views;
using Xamarin.Forms;
using DependencyService = Xamarin.Forms.DependencyService;
using Version = System.Version;

namespace ELBEREN.ViewModels
{
    public class AvailableViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for IsFreeBusyCalled. It is true only while
        /// CheckFreeBusyForExchangeResource is running.
        /// </summary>
        private bool isFreeBusyCalled = false;

        public AvailableResource View { get; set; }

        /// <summary>
        /// Button captions. Each one is built from a localized constant when it is read, so a
        /// change to the constants shows up on the next binding refresh.
        /// </summary>
        public string RemoveDayLabel => "-1 " + GeneralConstants.DAY;
        public string AddDayLabel => "+1 " + GeneralConstants.DAY;
        public string RemoveHourLabel => "-1 " + GeneralConstants.HOUR;
        public string AddHourLabel => "+1 " + GeneralConstants.HOUR;
        public string LoadMoretext => GeneralConstants.LOAD_MORE;
        public string ResetLabel => GeneralConstants.CAP_RESET;
        public string ApplyLabel => GeneralConstants.CAP_APPLY;
        public string BookText => GeneralConstants.BOOK;
        /// <summary>
        /// Used to give page title
        /// </summary>
        public string PageTitleText => GeneralConstants.CAP_SEARCHRESULTS;

        /// <summary>
        /// Used to give colleagues Name
        /// </summary>
        public string ColleagueText => GeneralConstants.COLLEAGUE + ": " + SearchCriteria.ColleagueName;
        public string CheckingExchangeResource => GeneralConstants.CheckingExchangeResource;

        #region Methods

        private string GetPageTitle()
        {
            // Picks the plural form and word order for the title from the user's language code,
            // compared in lower case. Codes not listed fall through to the default English-style
            // form "CAP_AVAILABLE label + S".
            switch (Models.Shared.Instance.User.LanguagePreference.ToLower())
            {
                case "fr-fr":
                    if (ResourceTypeLabel.ToLower() == "pupitre")
                    {
                        return "BUREAUX " + GeneralConstants.CAP_AVAILABLE;
                    }
                    else
                    {
                        return GeneralConstants.CAP_AVAILABLE + " " + ResourceTypeLabel + "S";
                    }
                case "es-es":
                    return ResourceTypeLabel + "S " + GeneralConstants.CAP_AVAILABLE;

                case "fr-ca":
                    // For fr-ca, desks are pluralised with "X" and everything else with "S", and
                    // CAP_AVAILABLE always gets a trailing "S".
                    return Models.Shared.Instance.IsDesk ? ResourceTypeLabel + "X " + GeneralConstants.CAP_AVAILABLE + "S" : ResourceTypeLabel + "S " + GeneralConstants.CAP_AVAILABLE + "S";
                case "pl-pl":
                    // TrimEnd removes every trailing copy of the label's last character, not just
                    // one, before "A" (desks) or "E" (others) is appended. A label ending in a
                    // doubled letter therefore loses both. An empty label throws here because of
                    // the ^1 index.
                    return Models.Shared.Instance.IsDesk ? GeneralConstants.CAP_AVAILABLE + " " + ResourceTypeLabel.TrimEnd(ResourceTypeLabel[^1]) + "A" : GeneralConstants.CAP_AVAILABLE + " " + ResourceTypeLabel.TrimEnd(ResourceTypeLabel[^1]) + "E";

                case "de-ch":
                case "de-at":
                case "de-de":

                    // The German and Italian branches return fixed strings for specific labels.
                    // Any other label falls back to label + "S" followed by CAP_AVAILABLE.
                    if (ResourceTypeLabel.ToLower() == "schreibtisch")
                    {
                        return "Verfügbare Schreibtische";
                    }

                    if (ResourceTypeLabel.ToLower() == "raum")
                    {
                        return "Verfugbare Räume";
                    }

                    return ResourceTypeLabel + "S " + GeneralConstants.CAP_AVAILABLE;

                case "it-ch":
                case "it-it":

                    if (ResourceTypeLabel.ToLower() == "camera")
                    {
                        return "SALE DISPONIBILI";
                    }

                    return ResourceTypeLabel + "S " + GeneralConstants.CAP_AVAILABLE;

                default:
                    return GeneralConstants.CAP_AVAILABLE + " " + ResourceTypeLabel + "S";
            }
        }

        #endregion

        #region Properties

        public bool IsFreeBusyCalled
        {
            get { return isFreeBusyCalled; }
            set
            {
                isFreeBusyCalled = value;
                OnPropertyChanged(nameof(IsFreeBusyCalled));
            }
        }

        private bool _isRefreshing = false;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        private Command _refreshCommand;
        public Command RefreshCommand => _refreshCommand;

        private List<Resource> _availableResources;

        public List<Resource> AvailableResources
        {
            get { return _availableResources; }
            set
            {
                _availableResources = value;
                OnPropertyChanged(nameof(AvailableResources));
            }
        }

        private ObservableCollection<Resource> _availableResourcesTemp;

        public ObservableCollection<Resource> AvailableResourcesTemp
        {
            get { return _availableResourcesTemp; }
            set
            {
                _availableResourcesTemp = value;
                OnPropertyChanged(nameof(AvailableResourcesTemp));
            }
        }

        private int loadonDemandCount = 10;
        public int LoadonDemandCount
        {
            get { return loadonDemandCount; }
            set
            {
                loadonDemandCount = value;
                OnPropertyChanged(nameof(LoadonDemandCount));
            }
        }

        private SearchCriteria _searchCriteria;
        public SearchCriteria SearchCriteria
        {
            get { return _searchCriteria; }
            set
            {
                _searchCriteria = value;
                OnPropertyChanged(nameof(SearchCriteria));
            }
        }

        /// <summary>
        /// Start Date to search available resource
        /// </summary>
        public DateTime SearchStartDateTime { get; set; }

        /// <summary>
        /// End date to search available resource
        /// </summary>
        public DateTime SearchEndDateTime { get; set; }

        /// <summary>
        /// True only when the global setting parses as a boolean and is true. A null, missing or
        /// non-boolean value gives false.
        /// </summary>
        public bool IsFilterVisible
        {
            get
            {
                bool isFilterAllowed;
                var isFilterParsed = bool.TryParse(AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_IsFeatureAllowed"), out isFilterAllowed);

                if (isFilterParsed && isFilterAllowed)
                {
                    return true;
                }

                return false;
            }
        }

        private List<DynamicFilter> _dynamicFilters;
        public List<DynamicFilter> DynamicFilters
        {
            get
            {
                return _dynamicFilters;
            }
            set
            {
                _dynamicFilters = value;
                OnPropertyChanged(nameof(DynamicFilters));
            }
        }

        private int _currentPageIndex = 1;
        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
            set
            {
                _currentPageIndex = value;
                OnPropertyChanged(nameof(CurrentPageIndex));
            }
        }

        public int TotalResourcesCount { get; set; }

        private bool _isLoadmore = false;

        public bool IsLoadmore
        {
            get { return _isLoadmore; }
            set
            {
                _isLoadmore = value;
                OnPropertyChanged(nameof(IsLoadmore));
            }
        }

        private string _bookingDateLongFormat;

        public string BookingDateLongFormat
        {
            get { return _bookingDateLongFormat; }
            set
            {
                _bookingDateLongFormat = value;
                OnPropertyChanged(nameof(BookingDateLongFormat));
            }
        }

        /// <summary>
        /// Holds the raw response of the most recent free/busy request. It is overwritten on each
        /// call, including with null.
        /// </summary>
        public List<FreeBusyInformationResponse> freeBusyInfo { get; set; }

        private string _startTimeUpdated;

        public string StartTimeUpdated
        {
            get { return _startTimeUpdated; }
            set
            {
                _startTimeUpdated = value;
                OnPropertyChanged(nameof(StartTimeUpdated));
            }
        }

        private string _endTimeUpdated;

        public string EndTimeUpdated
        {
            get { return _endTimeUpdated; }
            set
            {
                _endTimeUpdated = value;
                OnPropertyChanged(nameof(EndTimeUpdated));
            }
        }

        private bool isHourExtend;

        public bool IsHourExtend
        {
            get { return isHourExtend; }
            set
            {
                isHourExtend = value;
                OnPropertyChanged(nameof(IsHourExtend));
            }
        }

        #endregion

        #region  Ctor

        public AvailableViewModel(IApiHelper apiHelper)
        {
            _client = apiHelper;

            SearchStartDateTime = Models.Shared.Instance.SearchCriteria.BookingDate.Add(Models.Shared.Instance.SearchCriteria.StartTime);
            SearchEndDateTime = Models.Shared.Instance.SearchCriteria.BookingDate.Add(Models.Shared.Instance.SearchCriteria.EndTime);

            // Narrowing the window by one second at each end keeps it strictly inside the chosen
            // boundaries. A 09:00–10:00 search becomes 09:00:01–09:59:59, so a block or meeting
            // that ends exactly at 09:00 or starts exactly at 10:00 no longer satisfies the
            // overlap tests used later.
            SearchStartDateTime = SearchStartDateTime.Add(new TimeSpan(0, 0, 1));
            SearchEndDateTime = SearchEndDateTime.Add(new TimeSpan(0, 0, -1));

            // The display strings are built from the unshifted start and end times, so the user
            // sees the times they picked rather than the narrowed window.
            StartTimeUpdated = GetTime(Models.Shared.Instance.SearchCriteria.BookingDate, Models.Shared.Instance.SearchCriteria.StartTime);
            EndTimeUpdated = GetTime(Models.Shared.Instance.SearchCriteria.BookingDate, Models.Shared.Instance.SearchCriteria.EndTime);

            ResourceTypeLabel = Models.Shared.Instance.ResourceLabel;

            if (Models.Shared.Instance.IsHourextend)
            {
                IsHourExtend = true;
            }
            else
            {
                IsHourExtend = false;
            }

            // Both loads are queued to run after the constructor returns, so the object is fully
            // built before either awaits the server. They are independent of each other and both
            // set and clear IsBusy.
            Device.BeginInvokeOnMainThread(async () =>
            {
                _ = await GetAvailableResource();
            });

            Device.BeginInvokeOnMainThread(async () =>
            {
                _ = await GetFilters();
            });

            // The refresh command reloads resources only, not filters. IsRefreshing brackets the
            // reload so a pull-to-refresh indicator can be bound to it.
            _refreshCommand = new Command(async () =>
            {
                IsRefreshing = true;
                _ = await GetAvailableResource();
                IsRefreshing = false;
            });
        }
        #endregion

        #region Methods

        /// <summary>
        /// Loads the resources available for the current search criteria
        /// </summary>
        /// <returns>Always true</returns>
        public async Task<bool> GetAvailableResource(bool isLoadmore = false)
        {
            // Clearing both lists first means each call rebuilds the results from scratch rather
            // than adding to what was shown before.
            CustomeMessage = "";
            var resources = new List<Resource>();
            AvailableResources = null;
            AvailableResourcesTemp = null;

            var isAFPRoom = Models.Shared.Instance.IsFPToMobileServices;

            IsBusy = true;
            try
            {
                // The local search window is marked Unspecified so the conversion treats it as
                // wall-clock time in the user's own time zone, not the device's, before converting
                // to UTC.
                var startSearchDateTimeUTC = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(SearchStartDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo);
                var endSearchDateTimeUTC = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(SearchEndDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo);

                // A single request for up to 1000 items on page 1 fetches all results at once.
                // Paging for display is then done locally through AvailableResourcesTemp.
                var param = new
                {
                    Page = 1,
                    ListItemPerPage = 1000,
                    RoleId = Models.Shared.Instance.User.RoleId,
                    BeginTime = startSearchDateTimeUTC,
                    EndTime = endSearchDateTimeUTC,
                    LocationId = "UTC",
                    Language = Models.Shared.Instance.User.LanguagePreference,
                    AppId = GeneralConstants.FP_MOBILE_APP_ID,
                    PropertiesConditionCriteria = new List<object>(){
                        new
                        {
                            PropertyId = Models.Shared.Instance.SearchCriteria.PropertyId,
                            ResourceTypeId = Models.Shared.Instance.SearchCriteria.ResourceTypeId,
                            AreaId = Models.Shared.Instance.SearchCriteria.AreaId,
                            LayoutId = Models.Shared.Instance.SearchCriteria.LayoutId,
                            Amenities = Models.Shared.Instance.SearchCriteria.Capacity,
                            NeighbourhoodId = string.IsNullOrEmpty(Models.Shared.Instance.SearchCriteria.NeighbourhoodId) ? (int?)null : short.Parse(Models.Shared.Instance.SearchCriteria.NeighbourhoodId)
                        }
                    },
                    SearchResultSettingData = Models.Shared.Instance.SearchCriteria.DynamicFilters ?? new DynamicFilterCriteria[0]
                };

                var data = await _client.PostJsonAsync<Object, ResourceList>("/api/Resource/AvailableResourcesWithFilter", param).ConfigureAwait(false);
                if (data != null)
                {
                    var availablResources = data.AllResources;

                    var blockedResources = data.BlockedResourceTimings;

                    if (blockedResources != null && blockedResources.Count > 0)
                    {
                        // A block counts when it starts inside the window, ends inside it, or
                        // spans all of it. With a 09:00:01–09:59:59 window, a block from 08:00 to
                        // 09:30 matches the second test, and one from 08:00 to 11:00 matches the
                        // third.
                        var blockedResourceIds = blockedResources.Where(br =>
                        (br.BlockedFromTime >= startSearchDateTimeUTC && br.BlockedFromTime < endSearchDateTimeUTC) ||
                        (br.BlockedToTime > startSearchDateTimeUTC && br.BlockedToTime <= endSearchDateTimeUTC) ||
                        (br.BlockedFromTime < startSearchDateTimeUTC && br.BlockedToTime > endSearchDateTimeUTC)).Select(r => r.ResourceId);

                        if (data.AllResources != null && data.AllResources.Count > 0)
                        {
                            // blockedResourceIds is a deferred query, so it runs again for each
                            // resource checked here. A resource counts as blocked when any of its
                            // timings overlaps.
                            resources = data.AllResources.Where(r => !blockedResourceIds.Contains(r.ResourceId)).ToList();
                        }
                    }
                    else
                    {
                        // With no blocks the server list is used as is, so resources can become
                        // null here if AllResources is null. The check below allows for that.
                        resources = data.AllResources;
                    }
                }

                if (resources != null && resources.Count > 0)
                {
                    if (AvailableResources != null && AvailableResources.Count > 0)
                    {
                        AvailableResources.AddRange(resources);
                        var combinedResources = new List<Resource>(AvailableResources);
                        AvailableResources = null;
                        AvailableResources = combinedResources;
                    }
                    else
                    {
                        AvailableResources = resources;
                    }
                }

                IsBusy = false;

                // An empty result sets the no-records message and returns before any sorting.
                // IsBusy has already been cleared on this path.
                if (data == null || AvailableResources == null || AvailableResources.Count == 0)
                {
                    CustomeMessage = MessageConstants.Available_NoRecordFound;
                    return true;
                }

                // A null or malformed WebAppVersion makes the Version constructor throw. The catch
                // then logs it, with AvailableResources already set but AvailableResourcesTemp
                // still null.
                var webAppVersion = new Version(Models.Shared.Instance.WebAppVersion);
                var appVersion = new Version(GeneralConstants.AppVersion_V8400);

                if (webAppVersion >= appVersion && Models.Shared.Instance.IsFavouriteEnable)
                {
                    foreach (var item in Models.Shared.Instance.FavouriteResourcesIds)
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            // ToList forces the Select to run, and the Select marks the matching
                            // Resource objects themselves as favourites. The returned list is not
                            // needed.
                            var selectedResources = AvailableResources.Where(x => x.ResourceId == item).Select(s =>
                            {
                                s.FavouriteIcon = "favourite.png";
                                s.IsFavouriteIconVisible = true;
                                return s;
                            }).ToList();
                        }
                    }

                    // Sort order is: favourites first, then names not starting with a digit before
                    // names that do, then a case-insensitive name order. For example, "room B",
                    // "Alpha" and "2nd floor" come out as Alpha, room B, 2nd floor. A resource
                    // with a null ResourceName throws here.
                    var sortedResources = AvailableResources.OrderBy(x => x.IsFavouriteIconVisible ? 0 : 1).ThenBy(x => char.IsDigit(x.ResourceName.FirstOrDefault()) ? 1 : 0).ThenBy(x => x.ResourceName, StringComparer.OrdinalIgnoreCase).ToList();

                    AvailableResources = sortedResources;
                    AvailableResourcesTemp = new ObservableCollection<Resource>(sortedResources.Take(10));
                }
                else
                {
                    // Without favourites the same digit-last, case-insensitive ordering is
                    // applied. The first ten become the displayed page.
                    var resourceWithStringNumber = AvailableResources.OrderBy(x => char.IsDigit(x.ResourceName.FirstOrDefault()) ? 1 : 0).ThenBy(x => x.ResourceName, StringComparer.OrdinalIgnoreCase).ToList().Take(10).ToList();
                    AvailableResourcesTemp = new ObservableCollection<Resource>(resourceWithStringNumber);

                    var sortedResources = AvailableResources.OrderBy(x => char.IsDigit(x.ResourceName.FirstOrDefault()) ? 1 : 0).ThenBy(x => x.ResourceName, StringComparer.OrdinalIgnoreCase).ToList();

                    AvailableResources = sortedResources;
                }

                // Resets the page size for load-more. With 25 results, 10 are shown and IsLoadmore
                // becomes true. With exactly 10 it stays false.
                LoadonDemandCount = 10;

                if (AvailableResources.Count > 10)
                {
                    IsLoadmore = true;
                }
                else
                {
                    IsLoadmore = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            IsBusy = false;

            return true;
        }

        /// <summary>
        /// Left-pads each run of digits to ten characters with zeros, so plain string comparison
        /// orders numbers by value. "Desk 7" becomes "Desk 0000000007", which sorts before "Desk
        /// 0000000012".
        /// </summary>
        public static string NumericSort(string input) => Regex.Replace(input, "[0-9]+", match => match.Value.PadLeft(10, '0'));

        public async Task<bool> GetFilters()
        {
            IsBusy = true;

            try
            {
                var param = new
                {
                    ResourceTypeId = Models.Shared.Instance.SearchCriteria.ResourceTypeId,
                    IsDynamicFilter = true
                };

                var data = await _client.PostJsonAsync<Object, List<DynamicFilter>>("/api/ResourceTypeAttribute/GetResourceTypeAttributeListbyCriteria", param).ConfigureAwait(false);
                if (data != null)
                {
                    // Only active filter attributes of the searched resource type are kept. The
                    // query is deferred, so it is evaluated both by Count and by the ordering
                    // below.
                    var filterList = data.Where(f =>
                f.IsActive && f.IsFilter && f.ResourceTypeId == Models.Shared.Instance.SearchCriteria.ResourceTypeId
                && f.AttributeTypeID != "be9ba538-c549-4255-afe3-3cf348ddfa33" //excludes virtual resource
                && f.AttributeTypeID != "c6fbcec1-08e0-46d9-b363-bad92701678f" //excludes virtual meeting
                && f.AttributeTypeID != "4608fee1-e589-48f6-97ff-82f2ad6f8134" //excludes has catering
                    );

                    // When no attribute qualifies, DynamicFilters keeps its previous value instead
                    // of being cleared.
                    if (filterList.Count() > 0)
                    {
                        DynamicFilters = filterList.OrderBy(f => f.AttributeOrderValue).ToList();

                        foreach (var item in DynamicFilters)
                        {
                            // A null lookup list is replaced with an empty one, so callers and the
                            // insert below can use it without null checks.
                            if (item.LookUpItem == null)
                            {
                                item.LookUpItem = new List<FilterLookUpItem>();
                            }

                            // For this one attribute type, a no-selection entry is put first so
                            // the user can clear that filter. The ID is compared in lower case.
                            if (item.AttributeTypeID.ToLower() == "631cee1a-d5ad-4236-8767-99db3ac86e4d")
                            {
                                item.LookUpItem.Insert(0, new FilterLookUpItem { ListItemId = "00000000-0000-0000-0000-000000000000", Name = GeneralConstants.NO_SELECTION });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            IsBusy = false;

            return true;
        }

        #endregion

        #region Button click commands and related data to bind

        /// <summary>
        /// A new command is created on every read. The binding parameter is cast to Resource, so
        /// anything else arrives as null. View must be assigned before the command runs.
        /// </summary>
        public System.Windows.Input.ICommand DeskBookCommand => new Xamarin.Forms.Command(async (resource) => await View.SelectedResourceItem(resource as Resource));

        public async Task<Int32> GetDigitalCouponValidations(string resourceId)
        {
            var couponCheck = new DCFunctionalityCheck();

            try
            {
                List<DateTime> ApplicableBookingDates = new List<DateTime>();
                ApplicableBookingDates.Add(SearchStartDateTime);
                ApplicableBookingDates.Add(SearchEndDateTime);
                // The resource ID must be a valid GUID string. Otherwise the Guid constructor
                // throws and the catch below returns 0.
                Dictionary<Guid, List<DateTime>> ResourceBookingDates = new Dictionary<Guid, List<DateTime>> { { new Guid(resourceId), ApplicableBookingDates } };

                var param = new
                {
                    ApplicableBooking = ResourceBookingDates, //Applicable booking date for the resources. format {resourceid1, {Start time, end time}}, {resourceid2, {Start time, end time}}
                    ApplicableDates = new List<Object>() { resourceId },//List of resources. 
                    ApplicableUserid = new List<Object>() { Models.Shared.Instance.SearchCriteria.BookingDate },
                    LanguageCode = GeneralConstants.FP_MOBILE_APP_ID,
                    RequestedUserId = Models.Shared.Instance.User.AppUserId, //requested user
                    userLocationTimezone = "UTC"
                };
                couponCheck = await _client.PostJsonAsync<Object, DCFunctionalityCheck>("/api/DigitalCouponManagement/GetDigitalCouponValidationResultForNewBooking", param).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return 0;
            }
            // On an error the method returns 0. When the request succeeds the result is the
            // server's ErrorCode, and a null response also returns 0.
            return couponCheck?.ErrorCode ?? 0;
        }

        /// <summary>
        /// This method logical verifies that resource is booking enable or not for particular time frame.
        /// </summary>
        /// <param name="resourceId">resource for which you require booking info</param>
        /// <returns></returns>
        public async Task<bool> ValidateTimeFrameRestriction(string resourceId)
        {
            // The window is converted to UTC in the same way as the search request, so the
            // restriction is checked against exactly the searched interval.
            var startTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(SearchStartDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo);
            var endTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(SearchEndDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo);

            try
            {
                var resourceIds = new List<object>();
                resourceIds.Add(resourceId);

                var userIds = new List<object>();
                userIds.Add(Models.Shared.Instance.User.AppUserId);

                var param = new
                {
                    StartTime = startTime,
                    EndTime = endTime,
                    ResourceIds = resourceIds,
                    UserIds = userIds
                };

                var response = await _client.PostJsonAsync<Object, ValidateTimeFrameRestrictionModel>("/api/Resource/ValidateTimeFrameRestriction", param).ConfigureAwait(false);

                if (response != null)
                {
                    // The result is true only when the server lists at least one resource ID. A
                    // response whose ResourceIds is null throws and is reported as false by the
                    // catch.
                    if (response.ResourceIds.Count > 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }

            return false;
        }

        public async Task<bool> CheckFreeBusyForExchangeResource(string exchangeMailId, string exchangeConfigurationName)
        {
            // Raised for the duration of the check and lowered again on both the success path and
            // the error path.
            IsFreeBusyCalled = true;

            var isDatetimeMatch = false;

            var startTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(SearchStartDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo);
            var endTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(SearchEndDateTime, DateTimeKind.Unspecified), Models.Shared.Instance.UserSpecificTimeZoneInfo);

            // The free/busy request covers the whole UTC day containing the window start. dayEnd
            // is the following midnight plus one second. This DateTime is built from components,
            // so its Kind is Unspecified.
            DateTime dayStart = new DateTime(startTime.Year, startTime.Month, startTime.Day, 0, 0, 0);
            DateTime dayEnd = dayStart.AddDays(1).Date + new TimeSpan(0, 0, 1);

            try
            {
                var exchangeResources = new Dictionary<string, Enum>();
                exchangeResources.Add(exchangeMailId, MeetingAttendeeTypeEnum.Resource);

                var param = new
                {
                    participants = exchangeResources, //email-ids as a key and its Exchange Meeting AttendeeType as value. 
                    startDateTime = dayStart,
                    endDateTime = dayEnd,
                    availabilityViewType = AvailabilityDataEnum.FreeBusy,
                    exchangeConfigName = exchangeConfigurationName,
                };

                var response = await _client.PostJsonAsync<Object, List<FreeBusyInformationResponse>>("/api/FreeBusy", param).ConfigureAwait(false);

                freeBusyInfo = response;

                // Items are scanned only when the first response entry has a non-empty list, even
                // though every entry is looped over below.
                if (freeBusyInfo != null && freeBusyInfo.Count > 0 && freeBusyInfo[0].FreeBusyInformationList != null && freeBusyInfo[0].FreeBusyInformationList.Count > 0)
                {
                    foreach (var item in freeBusyInfo)
                    {
                        foreach (var freeBusyItem in item.FreeBusyInformationList)
                        {
                            // Any status other than "free" (case-insensitive) counts as occupied,
                            // so tentative or out-of-office entries also cause a match.
                            if (freeBusyItem.UserStatus.ToLower() != "Free".ToLower())
                            {
                                // This test matches when the window start falls inside the busy
                                // item, or the window end does. For a 10:00:01–10:59:59 window, a
                                // busy item from 10:30 to 12:00 matches through the end test.
                                if ((startTime >= freeBusyItem.StartDate && startTime < freeBusyItem.EndTime) || (endTime <= freeBusyItem.EndTime && endTime > freeBusyItem.StartDate))
                                {
                                    isDatetimeMatch = true;
                                    // The break leaves only the inner loop. Later entries are
                                    // still scanned, but the result stays true once it has been
                                    // set.
                                    break;
                                }
                                else if ((startTime <= freeBusyItem.StartDate && startTime < freeBusyItem.EndTime) && (endTime >= freeBusyItem.EndTime && endTime > freeBusyItem.StartDate))
                                {
                                    isDatetimeMatch = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsFreeBusyCalled = false;
                return isDatetimeMatch;
            }

            IsFreeBusyCalled = false;

            return isDatetimeMatch;
        }

        /// <summary>
        /// Function will return the allservices details
        /// </summary>
        /// <returns>Return true, if atleast one service is available</returns>
        public async Task<bool> GetServices(string resourceId)
        {
            try
            {
                var param = new
                {
                    ResourceId = resourceId,
                    ApplicationId = GeneralConstants.FP_MOBILE_APP_ID,
                    LanguagePreference = Models.Shared.Instance.User.LanguagePreference

                };

                var response = await _client.PostJsonAsync<Object, Service>("/api/Resource/AddonsForResource", param).ConfigureAwait(false);

                // Shared AvailableServices is updated only when there is at least one add-on
                // category. Otherwise the previous value is kept and false is returned.
                if (response != null && response.AddOnCategories != null && response.AddOnCategories.Count() > 0)
                {
                    Models.Shared.Instance.AvailableServices = response;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }

            return false;
        }

        public async Task LoadRoleResourceGroup(string resourceId)
        {
            try
            {
                IsBusy = true;
                var request = new RoleResourceGroupRequest() { RoleId = Models.Shared.Instance.User.RoleId };
                var response = await _client.PostJsonAsync<Object, List<RoleResourceGroupResponse>>("/api/RoleResourceGroup", request).ConfigureAwait(false);

                // A null response leaves the shared IsAllowBookingEnabled flag unchanged from its
                // previous value.
                if (response != null)
                {
                    Models.Shared.Instance.IsAllowBookingEnabled = FindResourceIdInRoleResourceGroup(response, resourceId);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
                return;
            }
            finally
            {
                // The finally block clears IsBusy on every path, including after the catch has
                // already returned.
                IsBusy = false;
            }
        }

        public async Task<bool> CheckChargeBackEnabled()
        {
            try
            {
                IsBusy = true;
                // The two settings are fetched one after the other. If either request throws, the
                // method returns false even when the other feature is enabled.
                ClientMatterConfiguration clientMatterConfigurationData = await _client.GetJsonAsync<ClientMatterConfiguration>("/api/Chargeback/GetClientMatterConfiguration").ConfigureAwait(false);
                CodeLookupConfiguration codeLookupConfiguration = await _client.GetJsonAsync<CodeLookupConfiguration>("/api/Chargeback/GetCodeLookupConfiguration").ConfigureAwait(false);
                // Chargeback counts as enabled when either the client-matter configuration or the
                // code-lookup configuration is switched on.
                if ((clientMatterConfigurationData != null && clientMatterConfigurationData.FeatureEnabled) || (codeLookupConfiguration != null && codeLookupConfiguration.FeatureEnabled == true))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
            }
            finally
            {
                IsBusy = false;
            }

            return false;
        }

        /// <summary>
        /// Only groups whose Permission equals 2 are searched. Within them, the resource must
        /// appear as an item that is active and not deleted. A group with a null
        /// ResourceGroupItemList makes SelectMany throw.
        /// </summary>
        public bool FindResourceIdInRoleResourceGroup(List<RoleResourceGroupResponse> roleResourceGroups, string resourceId) =>
            roleResourceGroups
                .Where(resGrp => resGrp.Permission == 2)
                .SelectMany(resGrp => resGrp.ResourceGroupItemList)
                .Any(x => x.ResourceId == resourceId && x.IsActive == true && x.IsDeletedFromDb == false);

        #endregion
    }
}
