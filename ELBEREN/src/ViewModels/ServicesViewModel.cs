/*
 * Backs the services page for one Resource by loading its add-on catalogue and regrouping it into
 * Addons, one group per subcategory, for binding. The catalogue comes from
 * Shared.Instance.AvailableServices when that already holds categories, otherwise from the API.
 * Shared.Instance carries state both ways: search criteria, user settings and time zone flow in,
 * and blocked-booking ids and automatic add-on results flow out. Resource must be set before
 * GetServices, GetEditServices or BlockResource run, and CheckInventory reads the Addons that one
 * of the two loaders built. API calls are wrapped so exceptions go to App Center Crashes and
 * become a null or false result instead of being thrown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Models.AutoAddons;
using ELBEREN.Models.Booking;
using ELBEREN.Services;
using ELBEREN.Utilities;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using System.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace ELBEREN.ViewModels
{
    public class ServicesViewModel : BaseViewModel
    {
        public string ResourceServiceTitleText
        {
            get
            {
                return GeneralConstants.CAP_SERVICES;

            }


        }
        public string NotesText
        {
            get
            {
                return GeneralConstants.NOTES;
            }
        }
        public string DuplicateText
        {
            get
            {
                return GeneralConstants.DUPLICATE;
            }
        }

        public string DetailText
        {
            get
            {
                return GeneralConstants.DETAIL;
            }
        }
        public string ContinueText
        {
            get
            {
                return GeneralConstants.CAP_CONTINUE;
            }
        }
        public string BookText
        {
            get
            {
                return GeneralConstants.BOOK;
            }
        }

        public string CapacityText
        {
            get
            {
                // Reads Resource on each get, so it throws NullReferenceException if Resource has
                // not been assigned yet.
                return GeneralConstants.CAPACITY + ": " + Resource.Capacity;
            }
        }
        public string Save { 
            get {
                return GeneralConstants.CAP_SAVE;
            }
        }

        public string AttendeesText
        {
            get
            {
                return GeneralConstants.AddText.ToUpper() + " " + GeneralConstants.ATTENDEES.ToUpper();
            }
        }

        public string BookingDateLongFormat { get; set; }
        public Resource Resource { get; set; }
        public Command SearchCommand { get; set; }

        /// <summary>
        /// Backing store for Addons; assigning it directly skips the change notification that the
        /// Addons setter raises, so a bound list would not refresh.
        /// </summary>
        public ObservableCollection<AddonGroupedViewModel> _addons { get; set; }

        // Cached add-ons that currently carry the weekend cut-off hours.
        private static readonly ConditionalWeakTable<ResourceAddon, object> WeekendAdjustedAddons = new ConditionalWeakTable<ResourceAddon, object>();
        /// <summary>
        /// Adds the weekend hours to a cached add-on's cut-off once, and takes them off again when
        /// the booking date is no longer on a weekend.
        /// </summary>
        private static void ApplyWeekendHours(ResourceAddon item, short weekendDayHours)
        {
            object marker;
            // A marker in the weak table means the item's CutOffPeriod already includes the
            // weekend hours; because the table holds its keys weakly, a marker goes away once the
            // add-on object itself is collected.
            bool adjusted = WeekendAdjustedAddons.TryGetValue(item, out marker);
            // Adds only on the first weekend call and subtracts only when a marked item is seen
            // with zero hours, so repeated loads of the same cached objects never stack. Example:
            // CutOffPeriod 24 on a weekend becomes 72 and is marked; another weekend load leaves
            // 72; a weekday load restores 24 and clears the mark.
            if (weekendDayHours > 0 && !adjusted)
            {
                item.CutOffPeriod = item.CutOffPeriod + weekendDayHours;
                WeekendAdjustedAddons.Add(item, new object());
            }
            else if (weekendDayHours == 0 && adjusted)
            {
                // A fixed 48 is subtracted, which equals what was added because the callers here
                // pass only 0 or 48.
                item.CutOffPeriod = item.CutOffPeriod - 48;
                WeekendAdjustedAddons.Remove(item);
            }
        }

        private string GetResourceServicePageTitle()
        {
            // Builds a title from ResourceTypeLabel according to the user's language preference.
            // ResourceTypeLabel.ToLower() is called directly, so a null label throws instead of
            // reaching the empty-label branch.
            switch (Shared.Instance.User.LanguagePreference.ToLower())
            {
                case "fr-ca":
                    if (string.IsNullOrEmpty(ResourceTypeLabel.ToLower()))
                        return GeneralConstants.DeskServices ?? "";
                    else
                        return ResourceTypeLabel + " " + GeneralConstants.CAP_SERVICES;
                case "it-it":
                case "it-ch":
                    // For the two Italian cultures a label equal to "camera" in any casing is
                    // replaced by the services caption plus a fixed suffix; any other label is
                    // simply placed before the services caption.
                    if (ResourceTypeLabel.ToLower() == "camera")
                        return GeneralConstants.CAP_SERVICES + " SALE";
                    else
                        return ResourceTypeLabel + " " + GeneralConstants.CAP_SERVICES;
                default:
                    return ResourceTypeLabel + " " + GeneralConstants.CAP_SERVICES;
            }
        }
        public ObservableCollection<AddonGroupedViewModel> Addons
        {
            get
            {
                return _addons;
            }
            set
            {
                _addons = value;
                // The loaders set this to null at the start and to the finished collection at the
                // end, so a bound list empties while loading and then shows the new groups.
                OnPropertyChanged("Addons");
            }
        }

        public ServicesViewModel(IApiHelper apiHelper)
        {
            _client = apiHelper;
            // Captured once at construction, so a later change to Shared.Instance.ResourceLabel
            // does not reach this view model's titles.
            ResourceTypeLabel = Shared.Instance.ResourceLabel;
        }

        private void SearchAddon(string searchText)
        {

        }

        public async Task<List<ResourceType>> GetResourceTypes(string propertyID)
        {
            this.IsBusy = true;
            try
            {
                // Sends the property id together with the user's role id and language, so the
                // server answers with the resource types visible to that role.
                var retVal = await _client.PostJsonAsync<dynamic, List<ResourceType>>("/api/ResourceType/GetResourceTypeListByPropertyIdRoleId",
                new { propertyID, roleId = Shared.Instance.User.RoleId, languagePreference = Shared.Instance.User.LanguagePreference }).ConfigureAwait(false);
                if (retVal != null)
                {
                    // Unless the user came from My Bookings, only types whose SpaceType equals the
                    // selected space type are returned; from My Bookings the list is returned
                    // unfiltered. A null response or any exception yields null.
                    if (Shared.Instance.IsMyBookingsToServices == false)
                    {
                        return retVal.Where(r => r.SpaceType == Shared.Instance.SpaceTypeId).ToList();
                    }
                    else if (Shared.Instance.IsMyBookingsToServices == true)
                    {
                        return retVal.ToList();
                    }
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Runs on success, failure and early return alike, so the busy flag is always
                // cleared.
                this.IsBusy = false;
            }
            return null;

        }

        public async Task<bool> BlockResource()
        {
            // These GUIDs are used only in the request; after a successful save Shared.Instance
            // holds the ids the server returns.
            var bookingId = Guid.NewGuid().ToString();
            var bookeditemId = Guid.NewGuid().ToString();
            var bookingItemBusyId = Guid.NewGuid().ToString();
            // Booking date plus time-of-day gives local wall-clock times, e.g. a booking date at
            // midnight plus a StartTime of 09:00 gives 09:00 on that day.
            var requestStartDateTime = Shared.Instance.SearchCriteria.BookingDate.Add(Shared.Instance.SearchCriteria.StartTime);
            var requestEndDateTime = Shared.Instance.SearchCriteria.BookingDate.Add(Shared.Instance.SearchCriteria.EndTime);
            // Kind is forced to Unspecified so the value is treated as wall-clock time in the
            // user's chosen zone rather than the device zone before conversion to UTC.
            requestStartDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(
                DateTime.SpecifyKind(requestStartDateTime, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);
            requestEndDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(
                DateTime.SpecifyKind(requestEndDateTime, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);

            this.IsBusy = true;
            bool IsBlockResource = false;
            try
            {
                var retVal = await _client.PostJsonAsync<List<BlockedResource>, List<BlockedResource>>("/api/BlockResource/SaveBlockResourceList",
                     new List<BlockedResource>()
                       {
                           new BlockedResource()
                           {
                               // One blocked record covers the whole requested slot. Positive
                               // setup minutes move the start earlier and positive breakdown
                               // minutes move the end later: a 09:00 start with Setup 15 and a
                               // 10:00 end with Breakdown 30 block 08:45 to 10:30, in UTC after
                               // conversion. Null or zero values leave that edge unchanged.
                               IsNew = true,
                               BookingId = bookingId,
                               BookingItemId = bookeditemId,
                               ResourceId = Resource.ResourceId,
                               BookingItemStatusId = "5f6065b2-d392-4b0e-a738-f16f71f1547e",
                               IsBlockedResource = true,
                               LastActivityDateTime = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc),
                               StartUTC = requestStartDateTime,
                               StartWithSetUpUTC = Resource.Setup != null && Resource.Setup > 0 ? requestStartDateTime.AddMinutes(-Resource.Setup.Value) : requestStartDateTime,
                               FinishUTC = requestEndDateTime,
                               FinishWithBreakDownUTC = Resource.Breakdown != null && Resource.Breakdown > 0 ? requestEndDateTime.AddMinutes(Resource.Breakdown.Value) : requestEndDateTime,
                               TimeZoneInfoId = "UTC"
                           }
                       }).ConfigureAwait(false);


                this.IsBusy = false;
                // Only the first returned record is read; a null or empty list, like an exception,
                // keeps the result false and leaves the Shared.Instance ids untouched.
                if (retVal != null && retVal.Count > 0)
                {
                    Shared.Instance.BookingId = retVal[0].BookingId;
                    Shared.Instance.BookingItemId = retVal[0].BookingItemId;
                    Shared.Instance.BookingItemBusyId = retVal[0].BusyId;
                    IsBlockResource = true;
                }
                else
                {
                    IsBlockResource = false;
                }


            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            this.IsBusy = false;
            return IsBlockResource;
        }

        public async Task<bool> CheckAndGetResourceAutoAddons(string ResourceId)
        {
            this.IsBusy = true;
            var retVal = false;
            // Clearing the shared list and flag first means a resource without automatic add-ons,
            // or a failed call, never leaves the previous resource's results in place.
            Shared.Instance.ResourceAutoAddonsList = null;
            Shared.Instance.IsResourceHasAutomaticAddons = false;
            try
            {
                // To chech if Resource has Auto Addons
                var isResourceHasAutoAddons =
                    await _client.GetJsonAsync<IsResourceAutoAddons>(string.Format("/api/Resource/CheckResourceHasAutomaticAddons/" + ResourceId)).ConfigureAwait(false);
                // A null response throws here and is caught below, leaving both shared values
                // cleared.
                if (isResourceHasAutoAddons.Result)
                {
                    // The awaited result is not used; GetResourceAutoAddons writes its filtered
                    // list straight into Shared.Instance.ResourceAutoAddonsList.
                    Shared.Instance.IsResourceHasAutomaticAddons = true;
                    // To Get Auto Addons
                    var res = await GetResourceAutoAddons(ResourceId);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            this.IsBusy = false;
            return retVal;
        }

        public async Task<bool> GetResourceAutoAddons(string ResourceId)
        {
            try
            {
                // This app-wide default booking type is what each add-on's BookingTypeIds are
                // matched against below.
                string bookingType = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_DefaultBookingType");
                //To Get Auto Addons By Resource
                var autoAddonsRequest = new
                {
                    ResourceId,
                    callingModule = "48075600-d350-4587-8652-a4b13e30b4d8",
                    languagePreference = Shared.Instance.User.LanguagePreference
                };

                var automaticAddonsList =
                    await _client.PostJsonAsync<dynamic, AutomaticAddonsList>("/api/Resource/AutomaticAddonsbyResource", autoAddonsRequest).ConfigureAwait(false);

                if (automaticAddonsList != null)
                {
                    // To filter Applicable Auto Addons;
                    if (automaticAddonsList.AutomaticAddonList.Count > 0)
                    {
                        List<AutomaticAddonList> ApplicableAutoAddons = new List<AutomaticAddonList>();

                        // Availability is tested in a fixed order, room, then layout, then booking
                        // type, and the first flag that is true decides; an add-on with none of
                        // the three flags true is dropped.
                        foreach (AutomaticAddonList autoaddons in automaticAddonsList.AutomaticAddonList)
                        {
                            // if Auto ADD on Availablity=Room then follow the below code
                            if (autoaddons.IsAvailableByRoom == true)
                            {
                                ApplicableAutoAddons.Add(autoaddons);
                            }
                            // if Auto ADD on Availablity=Layout then follow the below code
                            else if (autoaddons.IsAvailableByLayout == true)
                            {
                                if (!string.IsNullOrEmpty(autoaddons.LayoutIds))
                                {
                                    //To split mulitple layouts guid with #
                                    foreach (string Layouts in autoaddons.LayoutIds.ToString().Split('#'))
                                    {
                                        // LayoutIds is a '#'-separated list, and the add-on is
                                        // kept when an entry equals the booking's layout id, e.g.
                                        // "a#b" with layout "b" is kept. An id listed twice adds
                                        // the add-on twice.
                                        if (Layouts == Shared.Instance.SearchCriteria.BookingLayoutId)
                                        {
                                            ApplicableAutoAddons.Add(autoaddons);
                                        }
                                    }

                                }
                            }
                            // if Auto ADD on Availablity=Booking Type then follow the below code
                            else if (autoaddons.IsAvailableByBookingType == true)
                            {
                                if (!string.IsNullOrEmpty(autoaddons.BookingTypeIds))
                                {
                                    //To split mulitple BookingTypes guid with #
                                    foreach (string BookingsTypes in autoaddons.BookingTypeIds.ToString().Split('#'))
                                    {
                                        // Same '#'-separated matching as for layouts, compared
                                        // with the default booking type read above.
                                        if (BookingsTypes == bookingType)
                                        {
                                            ApplicableAutoAddons.Add(autoaddons);
                                        }
                                    }
                                }
                            }
                        }

                        // Assigned only when the server returned at least one add-on, otherwise
                        // the shared list keeps its previous value; a non-empty server list whose
                        // entries all fail the filters is stored as an empty list.
                        Shared.Instance.ResourceAutoAddonsList = ApplicableAutoAddons;
                    }
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            // Returns true on every path, including after a caught exception.
            return true;
        }
        public async Task<bool> GetServices()
        {

            this.IsBusy = true;
            // Cleared first so a bound list empties while the catalogue is loaded.
            this.Addons = null;
            try
            {
                this.IsBusy = false;
                Service retVal = new Service();
                // A cached AvailableServices with at least one category is reused instead of
                // calling the API; the same objects come back on every call, which is why per-item
                // changes below must not accumulate.
                if (Shared.Instance.AvailableServices == null || Shared.Instance.AvailableServices.AddOnCategories == null || Shared.Instance.AvailableServices.AddOnCategories.Count() == 0)
                {
                    retVal = await _client.PostJsonAsync<dynamic, Service>("/api/Resource/AddonsForResource",
                        new { ResourceId = Resource.ResourceId, callingModule = "48075600-d350-4587-8652-a4b13e30b4d8", languagePreference = Shared.Instance.User.LanguagePreference }).ConfigureAwait(false);
                }
                else
                {
                    retVal = Shared.Instance.AvailableServices;
                }
                if (retVal != null && retVal.AddOnCategories != null)
                {
                    short weekendDayHours = 0;
                    // weekendDayHours is 48 when the resource's booking date falls on either
                    // configured weekend day, else 0, and is passed to ApplyWeekendHours.
                    if (this.Resource.BookingDate.DayOfWeek == Shared.Instance.BRESetting.WeekEndDay1 || this.Resource.BookingDate.DayOfWeek == Shared.Instance.BRESetting.WeekEndDay2)
                        weekendDayHours = 48;
                    ObservableCollection<AddonGroupedViewModel> all = new ObservableCollection<AddonGroupedViewModel>();
                    foreach (AddOnCategory category in retVal.AddOnCategories)
                    {
                        foreach (AddonSubCategory subCat in category.AddOnSubCategories)
                        {
                            // One group per subcategory, labelled with its category and
                            // subcategory; a subcategory without allowed add-ons still yields an
                            // empty group.
                            AddonGroupedViewModel g = new AddonGroupedViewModel() { CategoryId = category.AddOnCategoryId, Category = category.AddOnCategoryName, SubCategoryId = subCat.SubCategoryId, SubCategory = subCat.SubCategory };
                            foreach (ResourceAddon item in subCat.AllowedAddons)
                            {
                                // Cached items are the same objects on every call, so the
                                // weekend hours are tracked per item and applied only once.
                                item.CategoryId = category.AddOnCategoryId;
                                item.SubCategoryId = subCat.SubCategoryId;

                                // Only add-ons flagged AddHoursForWeekend have their cut-off
                                // changed.
                                if (item.AddHoursForWeekend == true)
                                    ApplyWeekendHours(item, weekendDayHours);
                                g.Add(item);
                            }
                            all.Add(g);
                        }
                    }
                    // all is empty only when no category has any subcategory, since empty
                    // subcategories still add groups; the no-record message is then set and the
                    // empty collection is still published.
                    if (all.Count == 0)
                    {
                        CustomeMessage = MessageConstants.Service_NoRecordFound;
                    }
                    Addons = all;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            this.IsBusy = false;
            // Reached when the response or its category list is null, or after an exception.
            return false;
        }
        public async Task<bool> GetEditServices(ResourceItem resourceItem)
        {

            this.IsBusy = true;
            this.Addons = null;
            try
            {
                this.IsBusy = false;
                Service retVal = new Service();
                // Uses the same cache rule as GetServices.
                if (Shared.Instance.AvailableServices == null || Shared.Instance.AvailableServices.AddOnCategories == null || Shared.Instance.AvailableServices.AddOnCategories.Count() == 0)
                {
                    retVal = await _client.PostJsonAsync<dynamic, Service>("/api/Resource/AddonsForResource",
                        new { ResourceId = Resource.ResourceId, callingModule = "48075600-d350-4587-8652-a4b13e30b4d8", languagePreference = Shared.Instance.User.LanguagePreference }).ConfigureAwait(false);
                }
                else
                {
                    retVal = Shared.Instance.AvailableServices;
                }
                if (retVal != null && retVal.AddOnCategories != null)
                {
                    short weekendDayHours = 0;
                    if (this.Resource.BookingDate.DayOfWeek == Shared.Instance.BRESetting.WeekEndDay1 || this.Resource.BookingDate.DayOfWeek == Shared.Instance.BRESetting.WeekEndDay2)
                        weekendDayHours = 48;
                    ObservableCollection<AddonGroupedViewModel> all = new ObservableCollection<AddonGroupedViewModel>();
                    foreach (AddOnCategory category in retVal.AddOnCategories)
                    {
                        foreach (AddonSubCategory subCat in category.AddOnSubCategories)
                        {
                            AddonGroupedViewModel g = new AddonGroupedViewModel() { CategoryId = category.AddOnCategoryId, Category = category.AddOnCategoryName, SubCategoryId = subCat.SubCategoryId, SubCategory = subCat.SubCategory };
                            foreach (ResourceAddon item in subCat.AllowedAddons)
                            {
                                item.CategoryId = category.AddOnCategoryId;
                                item.SubCategoryId = subCat.SubCategoryId;

                                if (item.AddHoursForWeekend == true)
                                    ApplyWeekendHours(item, weekendDayHours);
                                // Add-ons already on the booking item are preselected by matching
                                // ResourceName to AddOnName, taking quantity and booking item id
                                // from the booking; with several matches the last one wins. Items
                                // that do not match are left as they are, so they keep whatever
                                // selection the shared object already holds.
                                if (resourceItem.AddOns != null && resourceItem.AddOns.Count > 0)
                                {
                                    foreach (AddOn addons in resourceItem.AddOns)
                                    {
                                        if (addons.ResourceName == item.AddOnName)
                                        {
                                            item.IsSelected = true;
                                            item.Quantity = addons.ResourceQuantity;
                                            item.BookingitemId = addons.BookingItemId;
                                        }
                                    }
                                }
                                g.Add(item);
                            }
                            all.Add(g);
                        }
                    }
                    if (all.Count == 0)
                    {
                        CustomeMessage = MessageConstants.Service_NoRecordFound;
                    }
                    Addons = all;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            this.IsBusy = false;
            return false;
        }

        public async Task<IList<KeyValuePair<string, bool>>> CheckInventory()
        {

            this.IsBusy = true;
            if (this.Addons != null && this.Addons.Count > 0)
            {
                // Only add-ons that are both selected and flagged CheckMax are sent for an
                // availability check.
                var addons = this.Addons.SelectMany(g => g.Where(a => a.IsSelected && a.CheckMax));

                // With no such add-ons no request is made, and null is returned just as on
                // failure.
                if (addons.Count() > 0)
                {
                    try
                    {
                        // One request entry per add-on, each with its four times converted from
                        // the user's time zone to UTC in the same way as BlockResource.
                        var retVal = await _client.PostJsonAsync<dynamic, InventoryResponse>("/api/ResourceAvailability/ResourceAvailabilityByDatetime",
                        addons.Select
                        (a =>
                            new
                            {
                                includeReservations = true,
                                resourceID = a.AddOnId,
                                requestStartDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(
                                    DateTime.SpecifyKind(a.StartWithSetUpDateTime, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo),
                                requestBookingStartDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(
                                    DateTime.SpecifyKind(a.StartDateTime, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo),
                                requestEndDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(
                                    DateTime.SpecifyKind(a.EndDateTime, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo),
                                requestFinishWithBreakDownUTC = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(
                                    DateTime.SpecifyKind(a.FinishWithBreakDownDateTime, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo),
                                quantity = a.Quantity
                            }

                        )
                    ).ConfigureAwait(false);
                        this.IsBusy = false;
                        if (retVal != null && retVal.AvailableResourceIds != null)
                        {
                            // AvailableResourceIds maps add-on id to availability, and only the
                            // false entries are returned: an empty list means every checked add-on
                            // is available, a non-empty one names those that are not. Null means
                            // no check was made or it failed.
                            return retVal.AvailableResourceIds.Where(i => i.Value == false).ToList();
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }
            }
            this.IsBusy = false;
            return null;
        }

    }
}
