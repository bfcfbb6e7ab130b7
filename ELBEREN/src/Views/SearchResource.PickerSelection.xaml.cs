/*
 * Fills the search page's neighbourhood and layout pickers and reacts to selection changes in the
 * region, area, property and resource type pickers, storing each choice in ViewModel and
 * refreshing the pickers that depend on it. A property change clears the resource type, layout and
 * area ids, then loads areas, resource types, property settings and default booking times. An area
 * change reloads neighbourhoods filtered by both property and area, and a resource type change
 * reloads layouts. State is shared through the ViewModel's selected ids and the
 * Models.Shared.Instance singleton, whose web app version gates several branches. Each of the four
 * handlers sets IsBusy, reports any exception to App Center Crashes instead of rethrowing, and
 * clears IsBusy afterwards.
 */
using ELBEREN.CustomRenderers;
using ELBEREN.Models;
using ELBEREN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using Version = System.Version;

namespace ELBEREN.Views
{
    public partial class SearchResource : ContentPage
    {
        #region Methods
        /// <summary>
        /// Get and Load the Neighbourhood
        /// </summary>
        private async void LoadNeighbourHood()
        {
            // IsBusy is cleared after the catch block, so it is reset whether or not the fetch or
            // the filtering throws.
            ViewModel.IsBusy = true;
            try
            {
                // The unfiltered result is kept in ViewModel.NeighborhoodList; only the local
                // copies below are filtered.
                ViewModel.NeighborhoodList = await ViewModel.GetNeighborhood();

                // An empty SelectedPropertyId means no property filter; otherwise only rows whose
                // PropertyId matches remain.
                var neighborhodListResult = ViewModel.SelectedPropertyId != "" ? ViewModel.NeighborhoodList.Where(w => w.PropertyId == ViewModel.SelectedPropertyId).ToList() : ViewModel.NeighborhoodList;
                // The area filter applies only when the property-filtered list has items, and an
                // empty SelectedAreaId keeps all of them; a null or empty list yields null, which
                // is replaced by an empty list below.
                var filterNeighborhoodByArea = neighborhodListResult != null && neighborhodListResult.Count > 0 ? (ViewModel.SelectedAreaId != "" ? neighborhodListResult.Where(w => w.AreaId == ViewModel.SelectedAreaId).ToList() : neighborhodListResult) : null;

                var newNeighbourhoodListResult = new List<Neighborhood>();

                if (filterNeighborhoodByArea == null)
                {
                    filterNeighborhoodByArea = new List<Neighborhood>();
                }

                // Only the display names are sorted with AlphanumComparator; the ids are matched
                // back to them in the loop that follows.
                string[] sortedArray = filterNeighborhoodByArea.Select(i => i.DisplayName.ToString()).ToArray();
                Array.Sort(sortedArray, new AlphanumComparator());
                // Each row holds a display name in column 0 and its id as a string in column 1,
                // and usedNeighborhood marks source items already placed so that duplicate names
                // each get a different id.
                string[,] Customcity = new string[filterNeighborhoodByArea.Count, 2];
                bool[] usedNeighborhood = new bool[filterNeighborhoodByArea.Count];
                // For each sorted name, the first unused source item with that name fills row i.
                // With source [B(5), A(7), B(9)] and A ordered before B, the rows become A/7, B/5,
                // B/9.
                for (int i = 0; i < sortedArray.Length; i++)
                {
                    for (int j = 0; j < filterNeighborhoodByArea.Count; j++)
                    {
                        // Rows are matched back to items not yet used, by DisplayName.
                        if (!usedNeighborhood[j] && sortedArray[i] == filterNeighborhoodByArea[j].DisplayName)
                        {
                            Customcity[i, 0] = filterNeighborhoodByArea[j].DisplayName;
                            Customcity[i, 1] = filterNeighborhoodByArea[j].NeighbourhoodId.ToString();
                            usedNeighborhood[j] = true;
                            break;
                        }
                    }
                }
                // Customcity.Length counts both columns, so halving it gives the row count; the id
                // string is converted back with Convert.ToInt16.
                for (int k = 0; k < Customcity.Length / 2; k++)
                {
                    newNeighbourhoodListResult.Insert(k, new Neighborhood { NeighbourhoodId = Convert.ToInt16(Customcity[k, 1]), DisplayName = Customcity[k, 0] });
                }
                // The Show All entry with id 0 goes to index 0, so the picker always has at least
                // one item and real neighbourhoods start at index 1.
                newNeighbourhoodListResult.Insert(0, new Neighborhood { NeighbourhoodId = 0, DisplayName = GeneralConstants.ShowAll });
                NeighbourhoodList.ItemsSource = newNeighbourhoodListResult;
                // Show All is selected first; CommonNeighborhoodMethod may then replace it with
                // the user's favourite.
                NeighbourhoodList.SelectedIndex = 0;
                // One or more neighbourhoods both lead to the same call; with none, only Show All
                // exists and the picker and its label are hidden.
                if (filterNeighborhoodByArea != null && filterNeighborhoodByArea.Count > 1)
                {
                    CommonNeighborhoodMethod(newNeighbourhoodListResult);
                }
                else if (filterNeighborhoodByArea != null && filterNeighborhoodByArea.Count == 1)
                {
                    CommonNeighborhoodMethod(newNeighbourhoodListResult);
                }
                else
                {
                    frmNeighbourHood.IsVisible = false;
                    lblNeighborhood.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                // Errors are only reported, leaving the picker with whatever state was reached
                // before the exception.
                Crashes.TrackError(ex);
            }
            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// Sets the default neighborhood idem based on the user main favorite neighborhood
        /// </summary>
        /// <param name="neighborhodListResult">List of the neighborhoods being rendered</param>
        private void CommonNeighborhoodMethod(List<Neighborhood> neighborhodListResult)
        {
            // The favourite is applied only when the web app version is at least AppVersion_V8400
            // and favourites are enabled; a WebAppVersion that Version cannot parse throws here,
            // and the exception is caught by LoadNeighbourHood.
            EnableFrame(frmNeighbourHood, NeighbourhoodList);
            if (new Version(Models.Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V8400) && Models.Shared.Instance.IsFavouriteEnable)
            {

                if (Models.Shared.Instance.User != null && Models.Shared.Instance.User.DefaultNeighbourhoodId != 0)
                {
                    // The index is taken from the passed list, which includes Show All at 0.
                    // FirstOrDefault gives 0 when no item matches, so a favourite missing from the
                    // filtered list falls back to Show All; for [Show All, A(7), B(5)] and default
                    // id 5, the index is 2.
                    int favoriteNeighborhoodIndex = neighborhodListResult.Select((item, index) => new { Item = item, Index = index })
                                                .Where(x => x.Item.NeighbourhoodId == Models.Shared.Instance.User.DefaultNeighbourhoodId)
                                                .Select(x => x.Index).FirstOrDefault();

                    NeighbourhoodList.SelectedIndex = favoriteNeighborhoodIndex;

                    lblNeighborhood.IsVisible = true;
                    frmNeighbourHood.IsVisible = true;
                }
                else
                {
                    // No favourite is set for the user, so Show All is selected; every path
                    // through this method leaves the label and frame visible.
                    NeighbourhoodList.SelectedIndex = 0;
                    lblNeighborhood.IsVisible = true;
                    frmNeighbourHood.IsVisible = true;
                }
            }
            else
            {
                // Older versions or disabled favourites always start at Show All.
                NeighbourhoodList.SelectedIndex = 0;
                lblNeighborhood.IsVisible = true;
                frmNeighbourHood.IsVisible = true;
            }

        }
        /// <summary>
        /// Load Layout
        /// </summary>
        private async Task LoadLayout()
        {
            try
            {
                // The picker source and SelectedLayoutId are cleared before the awaited fetch, so
                // the previous resource type's layout is neither shown nor kept selected while
                // loading.
                layoutList.ItemsSource = null;
                ViewModel.SelectedLayoutId = "";
                ViewModel.LayoutList = await ViewModel.GetLayout();
                layoutList.ItemsSource = ViewModel.LayoutList;
                if (ViewModel.LayoutList != null && ViewModel.LayoutList.Count > 1)
                {
                    EnableFrame(frmLayout, layoutList);
                    // Default set from the layout from the backend settings.
                    layoutPanel.IsVisible = true;
                    // The default layout comes from the Mobile_DefaultLayoutId setting for the
                    // current space type and selected property and is compared with each layout's
                    // ResourceTypeAttributeId.
                    string defaultLayoutId = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Models.Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_DefaultLayoutId");

                    // If no layout matches the setting, the first layout is selected.
                    if (ViewModel.LayoutList.Any(p => p.ResourceTypeAttributeId == defaultLayoutId))
                        layoutList.SelectedItem = ViewModel.LayoutList.FirstOrDefault(p => p.ResourceTypeAttributeId == defaultLayoutId);
                    else
                        layoutList.SelectedIndex = 0;
                }
                else if (ViewModel.LayoutList != null && ViewModel.LayoutList.Count == 1)
                {
                    // A single layout is selected automatically; from AppVersion_V8420 the whole
                    // panel is hidden, while older or missing versions show it disabled through
                    // DisableFrame.
                    layoutList.SelectedIndex = 0;
                    if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.WebAppVersion))
                    {
                        if (new Version(Models.Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V8420))
                        {
                            layoutPanel.IsVisible = false;
                        }
                        else
                        {
                            DisableFrame(frmLayout, layoutList);
                        }
                    }
                    else
                    {
                        DisableFrame(frmLayout, layoutList);
                    }
                }
                else
                {
                    // A null or empty list follows the same version rule as a single layout, but
                    // nothing is selected.
                    if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.WebAppVersion))
                    {
                        if (new Version(Models.Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V8420))
                        {
                            layoutPanel.IsVisible = false;
                        }
                        else
                        {
                            DisableFrame(frmLayout, layoutList);
                        }
                    }
                    else
                    {
                        DisableFrame(frmLayout, layoutList);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported only; LoadLayout does not touch IsBusy, which its caller
                // manages.
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Handle the Selected Index change for the region list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RegionList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ViewModel.IsBusy = true;
            try
            {
                if (regionList.SelectedItem != null)
                {
                    // Region picker items are Property objects, and the region is read from their
                    // RegionId.
                    var currentSelectedItem = (regionList.SelectedItem as Property).RegionId;
                    // Properties are rebound only when the region actually changes, so selecting
                    // the same region again does no reload.
                    if (ViewModel.SelectedRegionId != currentSelectedItem)
                    {
                        ViewModel.SelectedRegionId = currentSelectedItem;
                        BindProperty();
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// Handle the Selected Index change for the area list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void areaList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ViewModel.IsBusy = true;
            try
            {
                if (areaList.SelectedItem != null)
                {
                    var currentSelectedItem = (areaList.SelectedItem as Area).AreaId;

                    // The area id is stored on every non-null selection, even when it is
                    // unchanged.
                    ViewModel.SelectedAreaId = currentSelectedItem;

                    // Neighbourhoods are reloaded only when the base version flag for V8 or later
                    // is set; LoadNeighbourHood filters by the area id just stored.
                    if (Shared.Instance.IsBaseVersionEqualOrGreater_V8)
                    {
                        // LoadNeighbourHood is async void and not awaited, so this handler can
                        // clear IsBusy before the load finishes; that method sets and clears
                        // IsBusy itself.
                        LoadNeighbourHood();
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// Handle the Selected Index change for the property list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void PropertyList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ViewModel.IsBusy = true;
            try
            {
                if (propertyList.SelectedItem != null)
                {
                    var seletedId = (propertyList.SelectedItem as Property).PropertyId;
                    // Resource type, layout and area ids are cleared on any non-null selection,
                    // even when the same property is chosen again.
                    ViewModel.SelectedResourceTypeId = "";
                    ViewModel.SelectedLayoutId = "";
                    ViewModel.SelectedAreaId = "";
                    // Everything below runs only when the property differs from the stored one.
                    if (ViewModel.SelectedPropertyId != seletedId)
                    {
                        ViewModel.SelectedPropertyId = seletedId;
                        
                        // Property settings are awaited before booking duration, areas and
                        // resource types are loaded for the new property id, and property settings
                        // follow before the time defaults are set.
                        await ViewModel.GetPropertyBasedSettings(seletedId);
                        ViewModel.GetBookingTypeDuration(seletedId);
                        await LoadArea();
                        await BindResourceType(seletedId);

                        // Set up time and attendee stuff
                        await ViewModel.GetPropertySettings();

                        //Preselecting the time
                        ViewModel.SelectedPropertyTimeZone = ViewModel.PropertyList.FirstOrDefault(p => p.PropertyId == seletedId).TimeZoneGMT;
                        // From AppVersion_V9100, the property's time zone is also copied into the
                        // shared SelectedPropertyTimeZoneId.
                        if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.WebAppVersion))
                        {
                            if (new Version(Models.Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100))
                            {
                                Models.Shared.Instance.SelectedPropertyTimeZoneId = ViewModel.SelectedPropertyTimeZone;
                            }
                        }

                        // The local time hint shows only when the property's time zone differs
                        // from the user's.
                        localTimeText.IsVisible = ViewModel.SelectedPropertyTimeZone != Shared.Instance.UserSpecificTimeZone;

                        // Rooms set times and capacity only when the web app version is at least
                        // WebAppVersion6740; desks always run their time setup.
                        if (Shared.Instance.IsRoom)
                        {
                            Currentversion = new Version(Shared.Instance.WebAppVersion);
                            BaseVersion6740 = new Version(GeneralConstants.WebAppVersion6740);
                            if (Currentversion >= BaseVersion6740)
                            {
                                // API Call to get time settings for timing
                                SetupTimeOptions();
                                // The Mobile_chkDeskBookingTime setting is parsed as a bool; when
                                // true, the full or half day panel is shown and the free start and
                                // end pickers are disabled and greyed. If it is false or
                                // unparseable and the version is empty, the time controls are left
                                // as they were.
                                if (bool.TryParse(AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Models.Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_chkDeskBookingTime", true), out IsRoomTimeSetup) && IsRoomTimeSetup)
                                {
                                    //Visible the frame controls
                                    fullHalfDayPanel.IsVisible = true;
                                    startTime.IsEnabled = false;
                                    endTime.IsEnabled = false;
                                    frmStartTime.BackgroundColor = Color.LightGray; // Change the front end visuals of the disabled start time and end time fields
                                    frmEndTime.BackgroundColor = Color.LightGray;
                                }
                                else if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                                {
                                    if (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100))
                                    {
                                        // The user's local time is stored in shared state, then
                                        // the property's local time (Item1 of the returned tuple)
                                        // is passed to GetClosestPossibleTime, whose two items
                                        // become start and end.
                                        Shared.Instance.UserSpecificDateTime = DependencyService.Get<Contracts.IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;

                                        // Get property-specific information relevant to Home Time Zone + Offset.
                                        var propertyTimeInfo = DependencyService.Get<Contracts.IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, (propertyList.SelectedItem as Property).TimeZoneGMT);

                                        // Find start/end times that are possible to book within home time zone based on: Current (property-specific) Local Time + Booking Attempt Offset
                                        var closestTimes = ViewModel.GetClosestPossibleTime(propertyTimeInfo.Item1);
                                        var start = closestTimes.Item1;
                                        var end = closestTimes.Item2;

                                        ViewModel.StartTime = start;
                                        ViewModel.EndTime = end;
                                        fullHalfDayPanel.IsVisible = false;
                                        startTime.IsEnabled = true;
                                        endTime.IsEnabled = true;
                                        frmStartTime.BackgroundColor = Color.White; // Change the front end visuals
                                        frmEndTime.BackgroundColor = Color.White;
                                    }
                                    else
                                    {
                                        Shared.Instance.UserSpecificDateTime = DependencyService.Get<Contracts.IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                                        var dateTime = Shared.Instance.UserSpecificDateTime;

                                        // Before AppVersion_V9100, start is the next whole hour of
                                        // the user's local time and end is one hour later, both
                                        // capped at 23. At 14:35 this gives 15:00 to 16:00; at
                                        // 22:10 and at 23:10 both start and end are 23:00.
                                        ViewModel.StartTime = dateTime.Hour + 1 <= 23 ? new TimeSpan(dateTime.Hour + 1, 0, 0) : new TimeSpan(dateTime.Hour, 0, 0);
                                        ViewModel.EndTime = ViewModel.StartTime.TotalHours + 1 <= 23 ? new TimeSpan(ViewModel.StartTime.Hours + 1, 0, 0) : new TimeSpan(ViewModel.StartTime.Hours, 0, 0);

                                        fullHalfDayPanel.IsVisible = false;
                                        startTime.IsEnabled = true;
                                        endTime.IsEnabled = true;
                                        frmStartTime.BackgroundColor = Color.White;
                                        frmEndTime.BackgroundColor = Color.White;
                                    }
                                }
                                // Mobile_DefaultCapacity sets Attendees when it is not empty,
                                // whatever the time setup chose; a non-numeric value makes
                                // Convert.ToInt32 throw, which is caught below.
                                string capacity = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Models.Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_DefaultCapacity");
                                if (!string.IsNullOrEmpty(capacity))
                                {
                                    ViewModel.Attendees = Convert.ToInt32(capacity);
                                }
                            }
                        }
                        else
                        {
                            //Enalbing the Time periods by getting the framework property settings from Mobile_chkDeskBookingTime
                            SetupTimeOptions();
                            // Desks read the same Mobile_chkDeskBookingTime setting into
                            // IsDeskTimeSetup, with the same meaning as for rooms.
                            if (bool.TryParse(AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Models.Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_chkDeskBookingTime", true), out IsDeskTimeSetup) && IsDeskTimeSetup)
                            {
                                //Visibile the frame controls
                                fullHalfDayPanel.IsVisible = true;
                                startTime.IsEnabled = false;
                                frmStartTime.BackgroundColor = Color.LightGray;
                                endTime.IsEnabled = false;
                                frmEndTime.BackgroundColor = Color.LightGray;
                            }
                            else
                            {
                                // An empty version leaves StartTime and EndTime unchanged, but the
                                // pickers are still enabled below.
                                if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.WebAppVersion))
                                {
                                    if (new Version(Models.Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100))
                                    {
                                        Shared.Instance.UserSpecificDateTime = DependencyService.Get<Contracts.IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;

                                        // Get property-specific information relevant to Home Time Zone + Offset.
                                        var propertyTimeInfo = DependencyService.Get<Contracts.IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, (propertyList.SelectedItem as Property).TimeZoneGMT);

                                        // Find start/end times that are possible to book within home time zone based on: Current (property-specific) Local Time + Booking Attempt Offset
                                        var closestTimes = ViewModel.GetClosestPossibleTime(propertyTimeInfo.Item1);
                                        var start = closestTimes.Item1;
                                        var end = closestTimes.Item2;

                                        // From AppVersion_V9100, desk times come from the
                                        // property's local time in the same way as for rooms.
                                        ViewModel.StartTime = start;
                                        ViewModel.EndTime = end;
                                    }
                                    else
                                    {
                                        Shared.Instance.UserSpecificDateTime = DependencyService.Get<Contracts.IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                                        var dateTime = Shared.Instance.UserSpecificDateTime;

                                        // The same next-hour rule as for rooms applies, so 22:10
                                        // gives 23:00 for both start and end.
                                        ViewModel.StartTime = dateTime.Hour + 1 <= 23 ? new TimeSpan(dateTime.Hour + 1, 0, 0) : new TimeSpan(dateTime.Hour, 0, 0);
                                        ViewModel.EndTime = ViewModel.StartTime.TotalHours + 1 <= 23 ? new TimeSpan(ViewModel.StartTime.Hours + 1, 0, 0) : new TimeSpan(ViewModel.StartTime.Hours, 0, 0);
                                    }
                                }

                                // Every desk case without full or half day booking ends with free,
                                // white start and end pickers.
                                fullHalfDayPanel.IsVisible = false;
                                startTime.IsEnabled = true;
                                frmStartTime.BackgroundColor = Color.White;
                                endTime.IsEnabled = true;
                                frmEndTime.BackgroundColor = Color.White;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Because the handler is async void, IsBusy is cleared only after all awaited loads
            // above complete or one throws.
            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// Select Index changed of ResourceType List
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ResourceTypeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ViewModel.IsBusy = true;
            try
            {
                // The time option state is reset with null arguments before anything else, even
                // when no resource type is selected.
                rdTimeOptions_CheckedStatusChanged(null, null); // If we are going to a new resource type, reset this back to Unchecked (false)
                if (resourceTypeList != null && resourceTypeList.SelectedItem != null)
                {
                    var currentSelectedItem = (resourceTypeList.SelectedItem as ResourceType).ResourceTypeId;
                    // HideExternalVisitor is copied on every selection, including reselecting the
                    // same type.
                    Models.Shared.Instance.HideExternalVisitor = (resourceTypeList.SelectedItem as ResourceType).HideExternalVisitor;
                    if (ViewModel.SelectedResourceTypeId != currentSelectedItem)
                    {
                        ViewModel.SelectedResourceTypeId = currentSelectedItem;
                        // These flags are read from ViewModel.ResourceTypeList at the picker's
                        // SelectedIndex, so that list must be in the same order as the picker's
                        // items.
                        Models.Shared.Instance.IsTimeframeRestrictionActive = ViewModel.ResourceTypeList[resourceTypeList.SelectedIndex].IsTimeframeRestrictionActive;
                        Models.Shared.Instance.IsAllowParticipants = ViewModel.ResourceTypeList[resourceTypeList.SelectedIndex].AllowParticipants;
                        // Layouts depend on the property, so they load only once a property is
                        // selected.
                        if (!string.IsNullOrWhiteSpace(ViewModel.SelectedPropertyId))
                        {
                            await LoadLayout();
                        }
                    }
                }
                // Capacity visibility follows the shared IsAllowParticipants flag, which keeps its
                // previous value when the type is unchanged or nothing is selected.
                capacityPanel.IsVisible = Models.Shared.Instance.IsAllowParticipants;

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            ViewModel.IsBusy = false;
        }
        #endregion Methods
    }
}
