/*
 * Loads the current user's bookings from the MyBooking API and converts each resource's UTC times
 * for display. It exposes them as a flat time-ordered list and as groups keyed by a long-format
 * start date. LoadBookings fills the full sets (BookingLists, GroupedResources) and a first page
 * of ten (BookingListsTemp, GroupedResourcesTemp). Each LoadMoreBookings call then moves the next
 * ten items from BookingLists into the page sets, using LoadonDemandCount as the offset.
 * CheckedChanged switches the page items between user-zone and property-zone times and regroups
 * them. The web app version, time zones and 24-hour flag come from Models.Shared.Instance, and
 * that version decides which time fields LoadBookings fills.
 */
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Services;
using ELBEREN.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Version = System.Version;

namespace ELBEREN.ViewModels
{
    /// <summary>
    /// Every public setter raises OnPropertyChanged. LoadBookings replaces the collections with new
    /// instances, while CheckedChanged and LoadMoreBookings clear and refill GroupedResourcesTemp
    /// in place.
    /// </summary>
    public class MyBookingsViewModel : BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds every loaded resource sorted by displayed start time and is the source that
        /// LoadMoreBookings pages from.
        /// </summary>
        private ObservableCollection<ResourceItem> _bookingLists;
        /// <summary>
        /// Holds only the resources currently shown: the first ten after a load, growing by up to
        /// ten per load-more.
        /// </summary>
        private ObservableCollection<ResourceItem> _bookingListsTemp;
        private bool _isLoadmore;
        /// <summary>
        /// When true, display times come from the user's time zone; otherwise they come from each
        /// resource's property time zone. LoadBookings reads this field directly, while the other
        /// methods read the property.
        /// </summary>
        private bool isTimeZoneChangeCheck;
        private bool isTimeZoneChangeCheckVisible;
        private Command _refreshCommand;
        private List<Tuple<DateTime, DateTime>> originalTimes;
        public string _EndDateLongFormat { get; set; }

        public string EndDateLongFormat
        {
            get => _EndDateLongFormat;
            set
            {
                _EndDateLongFormat = value;
                OnPropertyChanged("EndDateLongFormat");
            }
        }

        public string _StartDateLongFormat { get; set; }

        public string StartDateLongFormat
        {
            get => _StartDateLongFormat;
            set
            {
                _StartDateLongFormat = value;
                OnPropertyChanged("StartDateLongFormat");
            }
        }

        public string LoadMoreText => GeneralConstants.LOAD_MORE;
        public string PageTitleText => GeneralConstants.CAP_MY_BOOKINGS;
        public string DisplayTimeZoneText => GeneralConstants.DISPLAYTIMEZONE;
        /// <summary>
        /// Holds the UTC instant of the user's local midnight once set; DateTime.MinValue means it
        /// has not been set yet, which the load methods check before filling it.
        /// </summary>
        private DateTime _startDate { get; set; }
        private DateTime _endDate { get; set; }

        private bool _isRefreshing { get; set; }
        private bool _isNoRecord { get; set; }

        public bool IsNoRecord
        {
            get => _isNoRecord;
            set
            {
                _isNoRecord = value;
                OnPropertyChanged("IsNoRecord");
            }
        }

        public bool IsLoadmore
        {
            get => _isLoadmore;
            set
            {
                _isLoadmore = value;
                OnPropertyChanged("IsLoadmore");
            }
        }

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChanged("StartDate");
            }
        }

        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                OnPropertyChanged("EndDate");
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public ObservableCollection<ResourceItem> BookingLists
        {
            get => _bookingLists;
            set
            {
                _bookingLists = value;
                OnPropertyChanged("BookingLists");
            }
        }

        public ObservableCollection<ResourceItem> BookingListsTemp
        {
            get => _bookingListsTemp;
            set
            {
                _bookingListsTemp = value;
                OnPropertyChanged("BookingListsTemp");
            }
        }
        public int TotalResourcesCount { get; set; }
        private List<ResourceItem> resourcesNew = new List<ResourceItem>();

        public int CurrentPageIndex
        {
            get => _currentPageIndex;
            set
            {
                _currentPageIndex = value;
                OnPropertyChanged("CurrentPageIndex");
            }
        }

        /// <summary>
        /// CheckedChanged and LoadMoreBookings read this property to pick which stored time pair is
        /// copied into StartWithSetUpTime and FinishWithBreakDownTime.
        /// </summary>
        public bool IsTimeZoneChangeCheck
        {
            get => isTimeZoneChangeCheck;
            set
            {
                isTimeZoneChangeCheck = value;
                OnPropertyChanged("IsTimeZoneChangeCheck");
            }
        }

        public bool IsTimeZoneChangeCheckVisible
        {
            get => isTimeZoneChangeCheckVisible;
            set
            {
                isTimeZoneChangeCheckVisible = value;
                OnPropertyChanged("IsTimeZoneChangeCheckVisible");
            }
        }

        /// <summary>
        /// Starts true. LoadBookings and CheckedChanged set it false at their start and back to
        /// true at their end.
        /// </summary>
        private bool isTimeZoneChangeCheckEnable = true;
        /// <summary>
        /// All bookings grouped by date. Its summed item count is the total that load-more compares
        /// against.
        /// </summary>
        private ObservableCollection<GroupedResourceItem> groupedResources = new ObservableCollection<GroupedResourceItem>();
        /// <summary>
        /// The groups currently displayed, covering the same items as BookingListsTemp.
        /// </summary>
        private ObservableCollection<GroupedResourceItem> groupedResourcesTemp = new ObservableCollection<GroupedResourceItem>();

        public bool IsTimeZoneChangeCheckEnable
        {
            get => isTimeZoneChangeCheckEnable;
            set
            {
                isTimeZoneChangeCheckEnable = value;
                OnPropertyChanged("IsTimeZoneChangeCheckEnable");
            }
        }

        public ObservableCollection<GroupedResourceItem> GroupedResources
        {
            get => groupedResources;
            set
            {
                groupedResources = value;
                OnPropertyChanged("GroupedResources");
            }
        }
        public ObservableCollection<GroupedResourceItem> GroupedResourcesTemp
        {
            get => groupedResourcesTemp;
            set
            {
                groupedResourcesTemp = value;
                OnPropertyChanged("GroupedResourcesTemp");
            }
        }

        /// <summary>
        /// Counts the items already moved into the page sets, so it is also the Skip offset into
        /// BookingLists for the next page. LoadBookings resets it to 10, and each LoadMoreBookings
        /// call raises it by 10.
        /// </summary>
        private int loadonDemandCount = 10;
        private int _currentPageIndex = 1;

        public int LoadonDemandCount
        {
            get => loadonDemandCount;
            set
            {
                loadonDemandCount = value;
                OnPropertyChanged("LoadonDemandCount");
            }
        }

        /// <summary>
        /// Returns the single command built in the constructor, which awaits Refresh.
        /// </summary>
        public Command RefreshCommand => _refreshCommand;

        /// <summary>
        /// A new command is created on every read of the property. Calls go to CheckedChanged,
        /// which runs synchronously.
        /// </summary>
        public ICommand CheckedChangedCommand
        {
            get
            {
                return new Command<bool>(arg => CheckedChanged(arg));
            }
        }

        /// <summary>
        /// Each read builds a fresh Command around LoadMoreBookings. It has no predicate, so
        /// CanExecute is always true.
        /// </summary>
        public ICommand BookingLoadMoreCommand
        {
            get
            {
                return new Command(() => LoadMoreBookings());
            }
        }

        /// <summary>
        /// Re-applies the chosen time zone to the displayed items only and rebuilds
        /// GroupedResourcesTemp. BookingLists and GroupedResources are not rebuilt here, but they
        /// may hold the same ResourceItem instances whose times are rewritten in place.
        /// </summary>
        private void CheckedChanged(bool arg)
        {
            IsBusy = true;
            IsTimeZoneChangeCheckEnable = false;
            // Shared.Instance.IsTimeZoneCheck follows arg only when the web app version is at
            // least AppVersion_V9100. Older versions force it to false, and a blank version string
            // leaves it unchanged.
            if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.WebAppVersion))
            {
                var AppVersion = new Version(Models.Shared.Instance.WebAppVersion);
                var AppVersion_V9100 = new Version(Utilities.GeneralConstants.AppVersion_V9100);
                if ((AppVersion >= AppVersion_V9100))
                {
                    if (arg)
                    {
                        Models.Shared.Instance.IsTimeZoneCheck = true;
                    }
                    else
                    {
                        Models.Shared.Instance.IsTimeZoneCheck = false;
                    }
                }
                else
                {
                    Models.Shared.Instance.IsTimeZoneCheck = false;
                }
            }
            try
            {
                if (BookingListsTemp != null && BookingListsTemp.Any())
                {
                    // Bind The Data With Timezone Check
                    foreach (var resource in BookingListsTemp.ToList())
                    {
                        // The time pair is chosen from the bound IsTimeZoneChangeCheck property,
                        // not from arg.
                        if (IsTimeZoneChangeCheck)
                        {
                            resource.StartWithSetUpTime = resource.StartWithSetUpTimeUserSpecific;
                            resource.FinishWithBreakDownTime = resource.FinishWithBreakDownTimeUserSpecific;
                        }
                        else
                        {
                            resource.StartWithSetUpTime = resource.StartWithSetUpPropertyTime;
                            resource.FinishWithBreakDownTime = resource.FinishWithBreakDownPropertyTime;
                        }
                        // The displayed start is the setup-inclusive start plus SetupTime minutes,
                        // and the displayed end is the breakdown-inclusive finish minus
                        // BreakdownTime. For example, a start of 08:45 with 15 setup minutes shows
                        // as 09:00, or 09:00 AM in 12-hour mode.
                        resource.StartTimeUpdated = Models.Shared.Instance.Is24HourFormat ? resource.StartWithSetUpTime.AddMinutes(resource.SetupTime).ToString("HH:mm") : resource.StartWithSetUpTime.AddMinutes(resource.SetupTime).ToString("hh:mm tt");
                        resource.EndTimeUpdated = Models.Shared.Instance.Is24HourFormat ? resource.FinishWithBreakDownTime.AddMinutes(-resource.BreakdownTime).ToString("HH:mm") : resource.FinishWithBreakDownTime.AddMinutes(-resource.BreakdownTime).ToString("hh:mm tt");
                        // StartDateLongFormat is the grouping key, so it must be recomputed after
                        // the times change. A shift across midnight moves the item into a
                        // different date group.
                        resource.StartDateLongFormat = GetLongFormatDate(resource.StartWithSetUpTime.AddMinutes(resource.SetupTime));
                        resource.DayOfWeek = Utilities.DateTimeHelper.GetDayOfWeek(resource.StartWithSetUpTime.AddMinutes(resource.SetupTime));
                    }
                    // Sorting before GroupBy keeps the groups in chronological order, because
                    // GroupBy yields keys in first-seen order. Inside each group, items are
                    // reordered by ParseStartTime, and Distinct drops items that are equal under
                    // ResourceItem's equality. firstItem only supplies the group's DayOfWeek and
                    // is picked by comparing StartTimeUpdated as strings.
                    var groupedBookings = BookingListsTemp
                      .OrderBy(resource => resource.StartWithSetUpTime.AddMinutes(resource.SetupTime)) // Sort all bookings by datetime
                      .GroupBy(resource => resource.StartDateLongFormat) // Group by formatted date
                      .Select(resourceGroup =>
                      new { resourceGroup, firstItem = resourceGroup.OrderBy(item => item.StartTimeUpdated).First() }) // OrderBy start time to get the earliest booking
                      .Select(a => new GroupedResourceItem(a.resourceGroup.Key, a.firstItem.DayOfWeek, a.resourceGroup.OrderBy(item => ParseStartTime(item.StartTimeUpdated)).Distinct().ToList())); // Order by and construct new items
                    // groupedBookings is a lazy query over BookingListsTemp, not
                    // GroupedResourcesTemp, so clearing first does not affect it; the query runs
                    // in the foreach below.
                    GroupedResourcesTemp.Clear();

                    // Display the grouped data
                    foreach (var group in groupedBookings)
                    {
                        GroupedResourcesTemp.Add(group);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported to App Center and swallowed; the busy and enable flags
                // below are still reset afterwards.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            IsTimeZoneChangeCheckEnable = true;
        }

        // Loads the next page of bookings into the displayed groups
        private void LoadMoreBookings()
        {

            // Nothing happens unless both GroupedResources and BookingLists hold items and fewer
            // items are shown than exist. Both totals are found by summing the group sizes.
            try
            {
                if (GroupedResources != null && GroupedResources.Any() && BookingLists != null && BookingLists.Any())
                {

                    // Check if there are more items to load
                    var ObservableGroupSum = GroupedResources?.Sum(group => group.Count) ?? 0;
                    var ObservableGroupSumTemp = GroupedResourcesTemp?.Sum(group => group.Count) ?? 0;
                    // Example: with 23 bookings and 10 shown, this call takes BookingLists items
                    // 10 to 19 and the next call takes the last 3. After that the loaded count
                    // equals the total and IsLoadmore turns false.
                    if (ObservableGroupSum > ObservableGroupSumTemp)
                    {
                        // Take the next page of already loaded bookings
                        var newItems = BookingLists.Skip(LoadonDemandCount).Take(10);
                        // newItems is deferred, so each foreach re-runs Skip/Take on BookingLists.
                        // Both passes yield the same items because BookingLists is not changed in
                        // between.
                        foreach (var resource in newItems)
                        {
                            // Uses the same time-zone choice and display-string rules as
                            // CheckedChanged, applied only to the newly paged items.
                            if (IsTimeZoneChangeCheck)
                            {
                                resource.StartWithSetUpTime = resource.StartWithSetUpTimeUserSpecific;
                                resource.FinishWithBreakDownTime = resource.FinishWithBreakDownTimeUserSpecific;
                            }
                            else
                            {
                                resource.StartWithSetUpTime = resource.StartWithSetUpPropertyTime;
                                resource.FinishWithBreakDownTime = resource.FinishWithBreakDownPropertyTime;
                            }

                            resource.StartTimeUpdated = Models.Shared.Instance.Is24HourFormat ? resource.StartWithSetUpTime.AddMinutes(resource.SetupTime).ToString("HH:mm") : resource.StartWithSetUpTime.AddMinutes(resource.SetupTime).ToString("hh:mm tt");
                            resource.EndTimeUpdated = Models.Shared.Instance.Is24HourFormat ? resource.FinishWithBreakDownTime.AddMinutes(-resource.BreakdownTime).ToString("HH:mm") : resource.FinishWithBreakDownTime.AddMinutes(-resource.BreakdownTime).ToString("hh:mm tt");
                            resource.StartDateLongFormat = GetLongFormatDate(resource.StartWithSetUpTime.AddMinutes(resource.SetupTime));
                            resource.DayOfWeek = Utilities.DateTimeHelper.GetDayOfWeek(resource.StartWithSetUpTime.AddMinutes(resource.SetupTime));
                            // Adding the item to BookingListsTemp keeps the flat page list in step
                            // with the groups, so a later CheckedChanged re-times these items too.
                            BookingListsTemp.Add(resource);
                        }
                        foreach (var resource in newItems)
                        {
                            // Check if group exists
                            var existingGroup = GroupedResourcesTemp.FirstOrDefault(g => g.StartDateLongFormat == resource.StartDateLongFormat);
                            if (existingGroup != null)
                            {
                                // If group already exists, just add the resource to the group
                                existingGroup.Add(resource);
                            }
                            else
                            {
                                // If the group doesn't exist, create one
                                var groupedResourceItem = new GroupedResourceItem(resource.StartDateLongFormat, resource.DayOfWeek, new List<ResourceItem> { resource });
                                // A new group takes this item's DayOfWeek. Its position is settled
                                // by the full re-sort below, since Add alone would leave it at the
                                // end.
                                GroupedResourcesTemp.Add(groupedResourceItem);
                            }
                        }
                        // Ordering entire GroupedResourcesTemp again
                        var orderedGroupedResources = GroupedResourcesTemp
                            .SelectMany(group => group)
                            .OrderBy(resource => resource.StartWithSetUpTime.AddMinutes(resource.SetupTime)) // Sort bookings by datetime
                            .GroupBy(resource => resource.StartDateLongFormat) // Group by formatted date
                            .Select(resourceGroup =>
                            new { resourceGroup, firstItem = resourceGroup.OrderBy(item => ParseStartTime(item.StartTimeUpdated)).First() })
                            .Select(a => new GroupedResourceItem(a.resourceGroup.Key, a.firstItem.DayOfWeek, a.resourceGroup.OrderBy(item => ParseStartTime(item.StartTimeUpdated)).Distinct().ToList())).ToList(); // Ensure it's a list for future operations
                        // The ToList at the end of the query above materialises the regrouped
                        // items before this Clear. A lazy query over GroupedResourcesTemp would
                        // otherwise find it empty.
                        GroupedResourcesTemp.Clear(); // Clear so I can add sorted items

                        foreach (var group in orderedGroupedResources)
                        {
                            GroupedResourcesTemp.Add(group);
                        }

                        // Increase the number of loaded items
                        LoadonDemandCount += 10;

                        // Show "Load More" only while fewer items are displayed than are available
                        var totalCount = GroupedResources?.Sum(group => group.Count) ?? 0;
                        // The offset rises by 10 even when the last page was shorter. The guard at
                        // the top then stops further loads, because the loaded count has reached
                        // the total.
                        var loadedCount = GroupedResourcesTemp?.Sum(group => group.Count) ?? 0;
                        if (loadedCount < totalCount)
                        { IsLoadmore = true; }
                        else
                        {
                            IsLoadmore = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, leaving the page sets as they were at the point
                // of failure.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Stores the API client and shows the time-zone toggle only when the web app version is at
        /// least AppVersion_V8410. It then queues the first GetMyBookings on the main thread, so
        /// construction returns before loading finishes. new Version throws on a null or malformed
        /// string, so WebAppVersion must be set before this runs.
        /// </summary>
        public MyBookingsViewModel(IApiHelper apiHelper)
        {
            _client = apiHelper;
            // Display Time Zone Changes
            var AppVersion = new Version(Models.Shared.Instance.WebAppVersion);
            var AppVersion_V8410 = new Version(Utilities.GeneralConstants.AppVersion_V8410);
            if ((AppVersion >= AppVersion_V8410))
            {
                IsTimeZoneChangeCheckVisible = true;
            }
            else
            {
                IsTimeZoneChangeCheckVisible = false;
            }

            // Built once and reused, so every binding to RefreshCommand shares this instance.
            _refreshCommand = new Command(async () => await Refresh());
            Device.BeginInvokeOnMainThread(async () =>
            {
                await GetMyBookings();
            });
        }

        /// <summary>
        /// Keeps the current StartDate and EndDate, filling StartDate only if it is still unset,
        /// and reloads. It always returns true and logs any error.
        /// </summary>
        private async Task<bool> Refresh()
        {
            try
            {
                IsRefreshing = true;
                Models.Shared.Instance.UserSpecificDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Models.Shared.Instance.UserSpecificTimeZone).Item1;
                // StartDate becomes the UTC instant of the user's local midnight: the local date
                // at 00:00 minus the zone's UTC offset. For example, offset +02:00 gives 22:00 of
                // the previous day, and offset -05:00 gives 05:00 on the same day.
                if (StartDate == DateTime.MinValue)
                {
                    StartDate = Models.Shared.Instance.UserSpecificDateTime.Date;
                    TimeSpan offSet = Models.Shared.Instance.UserSpecificTimeZoneInfo.GetUtcOffset(Models.Shared.Instance.UserSpecificDateTime);
                    StartDate = StartDate.Add(-offSet);
                }
                await LoadBookings();
                // IsRefreshing is cleared on both the success path and the catch path, so it never
                // stays set after a failure.
                IsRefreshing = false;
            }
            catch (Exception ex)
            {
                IsRefreshing = false;
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            return true;
        }

        /// <summary>
        /// Entry point for a full load. It sets StartDate if unset, pins EndDate to a fixed
        /// far-future UTC value, clears Shared.Instance.AvailableResourceSelected, and then loads.
        /// It returns false only if something throws outside LoadBookings' own try.
        /// </summary>
        public async Task<bool> GetMyBookings()
        {
            try
            {
                Models.Shared.Instance.UserSpecificDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Models.Shared.Instance.UserSpecificTimeZone).Item1;
                // Same first-load StartDate rule as in Refresh.
                if (StartDate == DateTime.MinValue)
                {
                    StartDate = Models.Shared.Instance.UserSpecificDateTime.Date;
                    TimeSpan offSet = Models.Shared.Instance.UserSpecificTimeZoneInfo.GetUtcOffset(Models.Shared.Instance.UserSpecificDateTime);
                    StartDate = StartDate.Add(-offSet);
                }
                EndDate = new DateTime(2100, 12, 31, 0, 0, 0, DateTimeKind.Utc);

                Models.Shared.Instance.AvailableResourceSelected = false;
                return await LoadBookings();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Fetches bookings from StartDate to EndDate and flattens each booking's resources into
        /// ResourceItems with display times. It then builds the full and first-page collections.
        /// Every collection is nulled before the request, so nothing is listed while IsBusy is
        /// true.
        /// </summary>
        private async Task<bool> LoadBookings()
        {
            Models.Shared.Instance.UserSpecificDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Models.Shared.Instance.UserSpecificTimeZone).Item1;
            CustomeMessage = "";
            IsNoRecord = false;
            GroupedResources = null;
            GroupedResourcesTemp = null;
            BookingLists = null;
            IsBusy = true;
            IsTimeZoneChangeCheckEnable = false;
            try
            {
                // ConfigureAwait(false) lets the rest continue off the UI thread. The grouped
                // collections are then built inside Device.BeginInvokeOnMainThread.
                MyBookings bookingItems = await _client.PostJsonAsync<object, MyBookings>("/api/Booking/MyBooking",
                    new
                    {
                        ShowActive = 1000,
                        ShowAll = 1,
                        UserId = Models.Shared.Instance.User.AppUserId,
                        AuthUserId = "UTC",
                        StartDateTime = StartDate,
                        EndDateTime = EndDate,
                        OnlyMyBookings = true,
                        IsMyBooking = true
                    }).ConfigureAwait(false);
                List<ResourceItem> resourceItems = new List<ResourceItem>();
                // Tracks the previous item's date, so IsFirst marks the first resource of each run
                // of same-day items in the order the API returned them, before any sorting.
                DateTime lastStartDate = DateTime.MinValue.Date;

                if (bookingItems != null && bookingItems.Bookings != null && bookingItems.Bookings.Count() > 0)
                {
                    var newResources = new List<ResourceItem>();
                    foreach (Booking bookingDetail in bookingItems.Bookings.ToList())
                    {
                        // Bookings without resource items contribute nothing. If every booking is
                        // empty, the main-thread step finds no groups and sets the no-record
                        // message.
                        if (bookingDetail.Resources.ResourceItems != null && bookingDetail.Resources.ResourceItems.Count() > 0)
                        {
                            foreach (ResourceItem bookingResource in bookingDetail.Resources.ResourceItems.ToList())
                            {
                                // resource and bookingResource refer to the same object, so fields
                                // set through either name land on one item.
                                ResourceItem resource = bookingResource;
                                var AppVersion = new Version(Models.Shared.Instance.WebAppVersion);

                                // Display Time Zone Changes
                                var AppVersion_V8410 = new Version(Utilities.GeneralConstants.AppVersion_V8410);
                                // At or above AppVersion_V8410, both time pairs are stored:
                                // user-zone times via ConvertUTCToUserSpecificDate and
                                // property-zone times via GetLocalTime with the resource's
                                // TimeZoneGMT. StartWithSetUpTime is then overwritten with one
                                // pair, so the raw UTC value is lost and later toggles must use
                                // the stored pairs.
                                if ((AppVersion >= AppVersion_V8410))
                                {
                                    bookingResource.StartWithSetUpTimeUserSpecific = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(bookingResource.StartWithSetUpTime, Models.Shared.Instance.UserSpecificTimeZoneInfo);
                                    bookingResource.FinishWithBreakDownTimeUserSpecific = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(bookingResource.FinishWithBreakDownTime, Models.Shared.Instance.UserSpecificTimeZoneInfo);
                                    bookingResource.StartWithSetUpPropertyTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(bookingResource.StartWithSetUpTime, bookingResource.TimeZoneGMT).Item1;
                                    bookingResource.FinishWithBreakDownPropertyTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(bookingResource.FinishWithBreakDownTime, bookingResource.TimeZoneGMT).Item1;

                                    if (!isTimeZoneChangeCheck)
                                    {
                                        bookingResource.StartWithSetUpTime = bookingResource.StartWithSetUpPropertyTime;
                                        bookingResource.FinishWithBreakDownTime = bookingResource.FinishWithBreakDownPropertyTime;
                                    }
                                    else if (isTimeZoneChangeCheck)
                                    {
                                        bookingResource.StartWithSetUpTime = bookingResource.StartWithSetUpTimeUserSpecific;
                                        bookingResource.FinishWithBreakDownTime = bookingResource.FinishWithBreakDownTimeUserSpecific;
                                    }
                                }
                                else
                                {
                                    // Older versions get only user-zone times, and the four stored
                                    // pair fields are not assigned here.
                                    bookingResource.StartWithSetUpTime = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(bookingResource.StartWithSetUpTime, Models.Shared.Instance.UserSpecificTimeZoneInfo);
                                    bookingResource.FinishWithBreakDownTime = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(bookingResource.FinishWithBreakDownTime, Models.Shared.Instance.UserSpecificTimeZoneInfo);
                                }
                                // Worked example: StartWithSetUpTime 13:50 with SetupTime 10, and
                                // FinishWithBreakDownTime 16:20 with BreakdownTime 20. This gives
                                // StartTime 14:00, EndTime 16:00 and StartTimeUpdated "14:00", or
                                // "02:00 PM" in 12-hour mode.
                                resource.BookingDate = bookingResource.StartWithSetUpTime.Date;
                                resource.StartTime = bookingResource.StartWithSetUpTime.AddMinutes(bookingResource.SetupTime).TimeOfDay;
                                resource.EndTime = bookingResource.FinishWithBreakDownTime.AddMinutes(-bookingResource.BreakdownTime).TimeOfDay;
                                resource.StartTimeUpdated = Models.Shared.Instance.Is24HourFormat ? bookingResource.StartWithSetUpTime.AddMinutes(bookingResource.SetupTime).ToString("HH:mm") : bookingResource.StartWithSetUpTime.AddMinutes(bookingResource.SetupTime).ToString("hh:mm tt");
                                resource.EndTimeUpdated = Models.Shared.Instance.Is24HourFormat ? bookingResource.FinishWithBreakDownTime.AddMinutes(-bookingResource.BreakdownTime).ToString("HH:mm") : bookingResource.FinishWithBreakDownTime.AddMinutes(-bookingResource.BreakdownTime).ToString("hh:mm tt");
                                resource.BookingTitle = bookingDetail.Title;
                                resource.RefrenceNumber = bookingDetail.ReferenceNumber;
                                resource.BookingId = bookingDetail.BookingId;
                                resource.DayOfWeek = Utilities.DateTimeHelper.GetDayOfWeek(resource.StartWithSetUpTime);
                                resource.ResourceTypeLabel = "";
                                if (resource.StartWithSetUpTime.Date != lastStartDate)
                                {
                                    resource.IsFirst = true;
                                    lastStartDate = resource.StartWithSetUpTime.Date;
                                }
                                // This key, built from the displayed start, is what every grouping
                                // in the class uses.
                                bookingResource.StartDateLongFormat = GetLongFormatDate(bookingResource.StartWithSetUpTime.AddMinutes(bookingResource.SetupTime));
                                resourceItems.Add(resource);
                                newResources.Add(resource);
                            }
                        }
                    }
                    if (resourceItems != null && resourceItems.Count > 0)
                    {
                        // Sorted by displayed start and passed through Distinct, this list is the
                        // paging source for LoadMoreBookings.
                        var orderedResourceItems = resourceItems.OrderBy(y => y.StartWithSetUpTime.AddMinutes(y.SetupTime));
                        BookingLists = new ObservableCollection<ResourceItem>(orderedResourceItems.Distinct());
                    }



                    // The block is queued, not awaited, so IsBusy, the enable flag and the return
                    // value below can be set before it runs.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (GroupedResources == null)
                        {
                            GroupedResources = new ObservableCollection<GroupedResourceItem>();
                        }
                        if (GroupedResourcesTemp == null)
                        {
                            GroupedResourcesTemp = new ObservableCollection<GroupedResourceItem>();
                        }
                        // groupedBookings is a lazy query over newResources. It is enumerated once
                        // by ToList and again for GroupedResources, so the two sets hold separate
                        // group objects over the same ResourceItem instances.
                        var groupedBookings = newResources
                            .OrderBy(resource => resource.StartWithSetUpTime.AddMinutes(resource.SetupTime)) // Sort all bookings by datetime
                            .GroupBy(resource => resource.StartDateLongFormat) // Group by formatted date
                            .Select(resourceGroup =>
                            new { resourceGroup, firstItem = resourceGroup.OrderBy(item => item.StartTimeUpdated).First() }) // OrderBy start time to get the earliest booking
                            .Select(a => new GroupedResourceItem(a.resourceGroup.Key, a.firstItem.DayOfWeek, a.resourceGroup.OrderBy(item => ParseStartTime(item.StartTimeUpdated)).Distinct().ToList())); // Order by and construct new items

                        // Flattening the ordered groups and taking 10 yields the ten earliest
                        // displayed items, and a day can be cut part way. For example, with 7
                        // items on the first day and 5 on the second, the page shows 7 and 3.
                        var top10Bookings = groupedBookings.ToList().SelectMany(group => group).Take(10).ToList(); // Take the first 10 items.

                        // Group the top 10 bookings again
                        var top10GroupedBookings = top10Bookings?.ToList()?
                            .GroupBy(item => item.StartDateLongFormat)
                            .Select(g => new GroupedResourceItem(g.Key, g.First().DayOfWeek, g.ToList()))
                            .ToList();

                        // BookingListsTemp receives the same ten items, which CheckedChanged later
                        // re-times.
                        BookingListsTemp = new ObservableCollection<ResourceItem>(top10Bookings);

                        if (top10GroupedBookings != null && top10GroupedBookings.Count > 0)
                        {
                            GroupedResourcesTemp = new ObservableCollection<GroupedResourceItem>(top10GroupedBookings);
                        }
                        else
                        {
                            GroupedResourcesTemp = new ObservableCollection<GroupedResourceItem>();
                        }

                        GroupedResources = new ObservableCollection<GroupedResourceItem>(groupedBookings);

                        var indexCount = GroupedResources?.Sum(group => group.Count) ?? 0;

                        // Paging restarts at 10. Load More shows only when more than ten items
                        // exist: 12 items gives true, exactly 10 gives false.
                        LoadonDemandCount = 10;
                        if (GroupedResources != null && indexCount > 10)
                        {
                            IsLoadmore = true;
                        }
                        else
                        {
                            IsLoadmore = false;
                        }
                        // This branch is reached when every booking lacked resource items, so no
                        // group was formed.
                        if (GroupedResources == null || GroupedResources.Count == 0)
                        {
                            CustomeMessage = MessageConstants.Booking_NoRecordFound;
                            IsNoRecord = true;
                        }
                    });
                }
                else
                {
                    // A null or empty response leaves the collections null from the reset above
                    // and shows the no-record message.
                    CustomeMessage = MessageConstants.Booking_NoRecordFound;
                    IsNoRecord = true;
                }
            }
            catch (Exception ex)
            {
                // Request or mapping errors are logged and swallowed; the method still returns
                // true.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            IsTimeZoneChangeCheckEnable = true;

            return true;
        }

        /// <summary>
        /// Turns a StartTimeUpdated string back into a comparable time, trying the 12-hour
        /// invariant form first and then 24-hour. For example, "02:30 PM" and "14:30" both give
        /// 14:30 on the current date, because hh rejects 14 and the second format then matches.
        /// Only the invariant AM/PM designators parse, and any other string returns
        /// DateTime.MinValue, which sorts first.
        /// </summary>
        DateTime ParseStartTime(string startTime)
        {
            if (DateTime.TryParseExact(startTime, "hh:mm tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time1))
                return time1;

            if (DateTime.TryParseExact(startTime, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time2))
                return time2;

            return DateTime.MinValue;
        }

        //Using  Newtonsoft.JSON
        public T Clone<T>(T source)
        {
            // The copy is a new object graph built from the JSON text, so only data that
            // Newtonsoft.Json writes and reads back is carried over.
            var jsonString = JsonConvert.SerializeObject(source);
            var deserializedObject = JsonConvert.DeserializeObject<T>(jsonString);
            return deserializedObject;
        }


        /// <summary>
        /// Fetches one booking by id from the same MyBooking endpoint and returns the resource
        /// whose ResourceId matches resourceID, filled with booking-level fields. Times are always
        /// converted to the user's time zone; the toggle is not read. A blank ResourceItem is
        /// returned when the response is empty or anything throws, including when no resource
        /// matches.
        /// </summary>
        public async Task<ResourceItem> GetBookingDetails(string bookingId, string resourceID)
        {
            Models.Shared.Instance.UserSpecificDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Models.Shared.Instance.UserSpecificTimeZone).Item1;
            ResourceItem ResourceDetails = new ResourceItem();
            IsBusy = true;
            try
            {
                var deviceInfoService = DependencyService.Get<IDeviceInfoService>();
                deviceInfoService.ConvertUTCToUserSpecificDate(Models.Shared.Instance.UserSpecificDateTime.Date, Models.Shared.Instance.UserSpecificTimeZoneInfo);
                BookingDetailResponse bookingDetailResponse = await _client.PostJsonAsync<object, BookingDetailResponse>("/api/Booking/MyBooking",
                    new
                    {
                        AuthUserId = "UTC",
                        bookingId = bookingId,
                        currentUserPageNo = 1,
                        currentUserPageSize = 500,
                    }).ConfigureAwait(false);
                // Only the first booking in the response is used.
                if (bookingDetailResponse != null && bookingDetailResponse.Bookings != null && bookingDetailResponse.Bookings.Count > 0)
                {
                    var bookingDetail = bookingDetailResponse.Bookings.FirstOrDefault();
                    var resource = bookingDetail.Resources.ResourceItems.Where(w => w.ResourceId == resourceID).FirstOrDefault();
                    // Add-ons are those whose ParentBookingItemId equals this resource's
                    // BookingItemId. A null AddOnItems list leaves AddOns null rather than empty.
                    resource.AddOns = bookingDetail.AddOns.AddOnItems != null ? bookingDetail.AddOns.AddOnItems.Where(w => w.ParentBookingItemId == resource.BookingItemId).ToList() : null;
                    // Attendees are kept when their ResourceId equals this resource's id or the
                    // fixed id literal in the filter. A null list gives null.
                    resource.Attendees = bookingDetail.Attendees.AttendeeItems != null ? bookingDetail.Attendees.AttendeeItems.Where(w => w.ResourceId == resource.ResourceId || w.ResourceId == "00000000-0000-0000-0000-000000000000").ToList() : null;
                    // Convert API pulled resource UTC time to user specific time
                    resource.BookingId = bookingDetail.BookingId;
                    resource.RefrenceNumber = bookingDetail.ReferenceNumber;
                    resource.BookingDate = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(resource.StartWithSetUpTime, Models.Shared.Instance.UserSpecificTimeZoneInfo);
                    resource.StartDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(bookingDetail.StartTime, Models.Shared.Instance.UserSpecificTimeZoneInfo);
                    resource.EndDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(bookingDetail.EndTime, Models.Shared.Instance.UserSpecificTimeZoneInfo);
                    resource.StartWithSetUpTime = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(resource.StartWithSetUpTime, Models.Shared.Instance.UserSpecificTimeZoneInfo);
                    resource.FinishWithBreakDownTime = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(resource.FinishWithBreakDownTime, Models.Shared.Instance.UserSpecificTimeZoneInfo);
                    // StartTime and EndTime use the same SetupTime and BreakdownTime offsets as
                    // the list.
                    resource.StartTime = resource.StartWithSetUpTime.AddMinutes(resource.SetupTime).TimeOfDay;
                    resource.EndTime = resource.FinishWithBreakDownTime.AddMinutes(-resource.BreakdownTime).TimeOfDay;
                    resource.BookingTitle = bookingDetail.Title;
                    resource.SpecialNotes = bookingDetail.SpecialRequest;
                    resource.BookingNotes = bookingDetail.Notes;
                    resource.BookingType = bookingDetail.BookingType;
                    resource.BookingTypeId = bookingDetail.BookingTypeId;
                    resource.BookingStatus = bookingDetail.BookingStatus;
                    resource.CreatedBy = bookingDetail.CreatedBy;
                    // Counts every resource on the booking, not just the one returned.
                    resource.Multi = bookingDetail.Resources.ResourceItems.Length;
                    ResourceDetails = resource;
                }

            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            // IsBusy is cleared on both success and failure before the result, possibly blank, is
            // returned.
            IsBusy = false;
            return ResourceDetails;
        }

    }
}
