/*
 * Code-behind for a Xamarin.Forms search page that fills a chain of pickers (region, property,
 * resource type and area) from SearchViewModel and the app-wide state held in Shared.Instance. The
 * constructor shows or hides panels from Shared flags, resolves the view model and queues either
 * BindProperty or BindRegions on the UI thread, depending on whether regions are enabled.
 * BindRegions loads the full property list once, keeps it in AllRegionPropertyList and builds a
 * sorted region picker headed by an "All Regions" entry with id "0". BindProperty later reads that
 * id back to filter the cached properties. Each loader picks a default selection, enables its
 * frame only when there is more than one choice, and sends exceptions to App Center Crashes
 * instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Controls;
using ELBEREN.CustomRenderers;
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using NodaTime;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Version = System.Version;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResource : ContentPage
    {
        const int MaxCapacity = 99999;
        List<SearchUser> userLists;
        public bool IsDeskTimeSetup = false;
        public bool IsRoomTimeSetup = false;
        public SearchViewModel ViewModel { get; set; }
        bool IsItemSeletedFromList { get; set; }
        string SelecteduserName { get; set; }
        string lastSearchedText { get; set; }
        public System.Version Currentversion { get; set; }
        public System.Version BaseVersion6740 { get; set; }
        public SearchResource()
        {
            InitializeComponent();

            // The constructor's order matters: visibility flags come from Shared.Instance, so
            // those values must already be set before the page is created.
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
            layoutPanel.IsVisible = Shared.Instance.IsRoom;
            colleaguePanel.IsVisible = false;

            // The colleague list and the cancel-search label are wired here, while the colleague
            // panel itself starts hidden.
            ColleagueList.ItemSelected += ColleagueList_ItemSelected;
            attendies.IsEnabled = Shared.Instance.IsRoom;

            var lblCancelSearch = new TapGestureRecognizer();
            lblCancelSearch.Tapped += (s, e) =>
            {
                OnCancelColleagueSearch();
            };
            lblCancelColleagueSearch.GestureRecognizers.Add(lblCancelSearch);
            // The search button's handler is routed through the SingleClick wrapper's Click method
            // rather than being attached to Search_Clicked directly.
            Search.Clicked += new SingleClick(Search_Clicked).Click;


            // The view model comes from the service locator container rather than being
            // constructed here, so its lifetime follows the container registration.
            ViewModel = ServiceLocator.Current.GetInstance<ELBEREN.ViewModels.SearchViewModel>();
            // SearchCriteria lives on the shared singleton and outlives this page, so it is
            // created only when absent and reused otherwise.
            if (Shared.Instance.SearchCriteria == null)
            {
                Shared.Instance.SearchCriteria = new SearchCriteria();
            }
            // Every new page resets IsColleagueSearch, so a colleague search left over from
            // earlier state does not carry into this search.
            Shared.Instance.SearchCriteria.IsColleagueSearch = false;

            if (Models.Shared.Instance.IsRegionEnabled == false)
            {
                lblRegion.IsVisible = false;
                frmRegion.IsVisible = false;
            }
            // The neighbourhood picker and its label are shown only when the backend reports a
            // base version of 8 or later.
            if (Models.Shared.Instance.IsBaseVersionEqualOrGreater_V8 == true)
            {
                frmNeighbourHood.IsVisible = true;
                lblNeighborhood.IsVisible = true;
            }
            else
            {
                frmNeighbourHood.IsVisible = false;
                lblNeighborhood.IsVisible = false;
            }
            // Both time pickers use the same format string: 24-hour "HH:mm" shows 14:30, while
            // "hh:mm tt" shows 02:30 PM.
            if (Shared.Instance.Is24HourFormat)
            {
                startTime.Format = "HH:mm";
                endTime.Format = "HH:mm";
            }
            else
            {
                startTime.Format = "hh:mm tt";
                endTime.Format = "hh:mm tt";
            }
            // Property or region loading is queued on the UI thread because both loaders set
            // picker sources and selections. Both are async void, so nothing here waits for them
            // to finish.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Shared.Instance.IsRegionEnabled == false)
                {
                    BindProperty();
                }
                else
                {
                    BindRegions();
                }
            });


            // Time options are set up here only for non-room searches.
            if (!Shared.Instance.IsRoom)
            {
                SetupTimeOptions();
            }

            BindingContext = ViewModel;
        }

        /// <summary>
        /// To bind the Property List
        /// </summary>
        async void BindProperty()
        {
            ViewModel.IsBusy = true;

            try
            {
                if (Models.Shared.Instance.IsRegionEnabled == false)
                {
                    ViewModel.PropertyList = await ViewModel.GetLocation();
                }
                else
                {
                    ViewModel.PropertyList = ViewModel.SelectedRegionId != "0" ? ViewModel.AllRegionPropertyList.Where(w => w.RegionId == ViewModel.SelectedRegionId).ToList() : ViewModel.AllRegionPropertyList;
                }

                propertyList.ItemsSource = ViewModel.PropertyList;
                if (ViewModel.PropertyList != null && ViewModel.PropertyList.Count > 1)
                {
                    // With several properties, the user's primary property is selected if present.
                    // Otherwise the first entry is selected.
                    EnableFrame(frmProperty, propertyList);

                    // If user's primary property is available in the property list, make it selected topmost property in the list.
                    if (ViewModel.PropertyList.Any(p => p.PropertyId == Shared.Instance.User.PrimaryPropertyId))
                    {
                        propertyList.SelectedItem = ViewModel.PropertyList.FirstOrDefault(p => p.PropertyId == Shared.Instance.User.PrimaryPropertyId);
                        // The selection-change handler is called directly with null arguments so
                        // that its follow-up work runs for the programmatic selection.
                        PropertyList_SelectedIndexChanged(null, null);
                    }
                    else
                    {
                        // If user's primary property is not available in the property list, select the property on top
                        propertyList.SelectedIndex = 0;
                    }
                }
                else if (ViewModel.PropertyList != null && ViewModel.PropertyList.Count == 1)
                {
                    // A single property is selected and its frame is locked, since there is
                    // nothing to choose.
                    propertyList.SelectedIndex = 0;
                    DisableFrame(frmProperty, propertyList);
                }
                else
                {
                    DisableFrame(frmProperty, propertyList);
                }

                // Call Property based settings
                await ViewModel.GetPropertyBasedSettings((propertyList.SelectedItem as Property).PropertyId);

                // Call get booking type duration
                ViewModel.GetBookingTypeDuration((propertyList.SelectedItem as Property).PropertyId);

            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// To bind the Regions
        /// </summary>
        async void BindRegions()
        {
            ViewModel.IsBusy = true;

            try
            {
                ViewModel.PropertyList = await ViewModel.GetLocation();
                ViewModel.AllRegionPropertyList = ViewModel.PropertyList;


                // Bind Regions from above property list.
                var regions = ViewModel.PropertyList.GroupBy(b => b.RegionName)
                   .Select(g => g.First())
                   .ToList().FindAll(x => x.RegionName != null);

                List<Property> regionListNeew = new List<Property>();
                if (regions == null)
                {
                    regions = new List<Property>();
                }
                // For Ascending Order Sorting by Region name 
                var strRegnames = regions.Select(i => i.RegionName.ToString()).ToArray();
                Array.Sort(strRegnames, new AlphanumComparator());
                // The array is rows × 2 (column 0 holds the name, column 1 the id), so its Length
                // is twice the row count. For example, names "B" and "A" sort to rows ("A", idA)
                // and ("B", idB), Length is 4, and the next loop runs for k = 0 and 1.
                var strregionid = new string[regions.Count, 2];

                for (int j = 0; j < strRegnames.Length; j++)
                {
                    for (int i = 0; i < regions.Count; i++)
                    {
                        if (strRegnames[j] == regions[i].RegionName)
                        {
                            strregionid[j, 0] = regions[i].RegionName;
                            strregionid[j, 1] = regions[i].RegionId;
                        }
                    }
                }
                for (int k = 0; k < (strregionid.Length) / 2; k++)
                {
                    regionListNeew.Insert(k, new Models.Property() { RegionId = strregionid[k, 1], RegionName = strregionid[k, 0] });
                }
                // The "All Regions" entry is inserted at index 0 with id "0", which BindProperty
                // treats as "no region filter".
                regionListNeew.Insert(0, new Models.Property() { RegionId = "0", RegionName = "All Regions" });
                regionList.ItemsSource = regionListNeew;
                // Index 0 is always the "All Regions" entry. It stays selectable when there are
                // several regions, and the frame is locked when there is one region or none.
                if (regions != null && regions.Count > 1)
                {
                    EnableFrame(frmRegion, regionList);
                    regionList.SelectedIndex = 0;
                }
                else if (regions != null && regions.Count == 1)
                {
                    regionList.SelectedIndex = 0;
                    DisableFrame(frmRegion, regionList);
                }
                else
                {
                    DisableFrame(frmRegion, regionList);
                }

            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// To bind the Resource Type baed on the different properties selected
        /// </summary>
        /// <param name="propertyId"></param>
        async Task BindResourceType(string propertyId)
        {
            ViewModel.IsBusy = true;

            try
            {
                ViewModel.ResourceTypeList = await ViewModel.GetResourceTypes(propertyId);

                resourceTypeList.ItemsSource = ViewModel.ResourceTypeList;

                if (ViewModel.ResourceTypeList != null && ViewModel.ResourceTypeList.Count > 0)
                {
                    if (ViewModel.ResourceTypeList.Count == 1)
                    {
                        // The single-type branch checks the version but not IsFavouriteEnable.
                        // With only one item in the list, the flags copied below always come from
                        // that item.
                        var bralenixVersion = new System.Version(Models.Shared.Instance.WebAppVersion);
                        var favouritesMinVersion = new Version(Utilities.GeneralConstants.AppVersion_V8400);
                        if (bralenixVersion >= favouritesMinVersion)
                        {
                            if (Models.Shared.Instance.User != null && Models.Shared.Instance.IsRoom && !string.IsNullOrWhiteSpace(ELBEREN.Models.Shared.Instance.User.DefaultRoomResourceTypeId))
                            {
                                /* assinging this to the room*/
                                var index = ViewModel.ResourceTypeList
                                .Select((item, index) => new { Item = item, Index = index })
                                .Where(x => x.Item.ResourceTypeId == ELBEREN.Models.Shared.Instance.User.DefaultRoomResourceTypeId).Select(x => x.Index)
                                .FirstOrDefault();
                                resourceTypeList.SelectedIndex = index;
                            }
                            /* Setting the default desk resource type id if its not null*/
                            else if (Models.Shared.Instance.User != null && Models.Shared.Instance.IsDesk && !string.IsNullOrWhiteSpace(Models.Shared.Instance.User.DefaultDeskResourceTypeId))
                            {
                                // The desk default is tried only when the room branch did not
                                // apply, and it falls back to index 0 the same way.
                                var index = ViewModel.ResourceTypeList
                                .Select((item, index) => new { Item = item, Index = index })
                                .Where(x => x.Item.ResourceTypeId == Models.Shared.Instance.User.DefaultDeskResourceTypeId).Select(x => x.Index)
                                .FirstOrDefault();
                                resourceTypeList.SelectedIndex = index;
                            }
                            else
                            {
                                resourceTypeList.SelectedIndex = 0;
                            }

                        }
                        else
                        {
                            resourceTypeList.SelectedIndex = 0;
                        }
                        Models.Shared.Instance.IsTimeframeRestrictionActive = ViewModel.ResourceTypeList[0].IsTimeframeRestrictionActive;
                        Models.Shared.Instance.IsAllowParticipants = ViewModel.ResourceTypeList[0].AllowParticipants;
                        DisableFrame(frmResourceType, resourceTypeList);
                    }
                    else
                    {
                        // With several types the frame is enabled. A favourite default applies
                        // only when both the version check and IsFavouriteEnable pass.
                        EnableFrame(frmResourceType, resourceTypeList);

                        var bralenixVersion = new System.Version(Models.Shared.Instance.WebAppVersion);
                        var favouritesMinVersion = new Version(Utilities.GeneralConstants.AppVersion_V8400);
                        if (bralenixVersion >= favouritesMinVersion && Models.Shared.Instance.IsFavouriteEnable)
                        {
                            if (Models.Shared.Instance.User != null && Models.Shared.Instance.IsRoom && !string.IsNullOrWhiteSpace(ELBEREN.Models.Shared.Instance.User.DefaultRoomResourceTypeId))
                            {
                                /* returning the index of the resource type and selecting this */
                                var index = ViewModel.ResourceTypeList
                                .Select((item, index) => new { Item = item, Index = index })
                                .Where(x => x.Item.ResourceTypeId == ELBEREN.Models.Shared.Instance.User.DefaultRoomResourceTypeId).Select(x => x.Index)
                                .FirstOrDefault();
                                resourceTypeList.SelectedIndex = index;
                            }
                            /* Setting the default desk resource type id if its not null*/
                            else if (Models.Shared.Instance.User != null && Models.Shared.Instance.IsDesk && !string.IsNullOrWhiteSpace(Models.Shared.Instance.User.DefaultDeskResourceTypeId))
                            {
                                /* returning the index of the resource type and selecting this */
                                var index = ViewModel.ResourceTypeList
                                .Select((item, index) => new { Item = item, Index = index })
                                .Where(x => x.Item.ResourceTypeId == Models.Shared.Instance.User.DefaultDeskResourceTypeId).Select(x => x.Index)
                                .FirstOrDefault();
                                resourceTypeList.SelectedIndex = index;
                            }
                            else
                            {
                                // When the user has no favourite default, the per-space-type,
                                // per-property setting "Mobile_DefaultResourceTypeId" is used if
                                // it matches a listed type. Otherwise the first type is used.
                                string Mobile_DefaultResourceTypeId = ELBEREN.Utilities.AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Models.Shared.Instance.SpaceTypeId, propertyId, "Mobile_DefaultResourceTypeId", false);
                                if (ViewModel.ResourceTypeList.Any(p => p.ResourceTypeId == Mobile_DefaultResourceTypeId))
                                {
                                    resourceTypeList.SelectedItem = ViewModel.ResourceTypeList.FirstOrDefault(p => p.ResourceTypeId == Mobile_DefaultResourceTypeId);
                                    // The flags are read through SelectedIndex, which the
                                    // SelectedItem assignment above has just moved to the matched
                                    // item.
                                    Models.Shared.Instance.IsTimeframeRestrictionActive = ViewModel.ResourceTypeList[resourceTypeList.SelectedIndex].IsTimeframeRestrictionActive;
                                    Models.Shared.Instance.IsAllowParticipants = ViewModel.ResourceTypeList[resourceTypeList.SelectedIndex].AllowParticipants;
                                    ResourceTypeList_SelectedIndexChanged(null, null);
                                }
                                else
                                {
                                    resourceTypeList.SelectedIndex = 0;
                                    Models.Shared.Instance.IsTimeframeRestrictionActive = ViewModel.ResourceTypeList[0].IsTimeframeRestrictionActive;
                                    Models.Shared.Instance.IsAllowParticipants = ViewModel.ResourceTypeList[0].AllowParticipants;
                                }
                            }
                        }
                        else
                        {
                            // This is the same setting-based fallback as above, used when
                            // favourites are off or the web app version is older.
                            string Mobile_DefaultResourceTypeId = ELBEREN.Utilities.AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Models.Shared.Instance.SpaceTypeId, propertyId, "Mobile_DefaultResourceTypeId", false);
                            if (ViewModel.ResourceTypeList.Any(p => p.ResourceTypeId == Mobile_DefaultResourceTypeId))
                            {
                                resourceTypeList.SelectedItem = ViewModel.ResourceTypeList.FirstOrDefault(p => p.ResourceTypeId == Mobile_DefaultResourceTypeId);
                                Models.Shared.Instance.IsTimeframeRestrictionActive = ViewModel.ResourceTypeList[resourceTypeList.SelectedIndex].IsTimeframeRestrictionActive;
                                Models.Shared.Instance.IsAllowParticipants = ViewModel.ResourceTypeList[resourceTypeList.SelectedIndex].AllowParticipants;
                                ResourceTypeList_SelectedIndexChanged(null, null);
                            }
                            else
                            {
                                resourceTypeList.SelectedIndex = 0;
                                Models.Shared.Instance.IsTimeframeRestrictionActive = ViewModel.ResourceTypeList[0].IsTimeframeRestrictionActive;
                                Models.Shared.Instance.IsAllowParticipants = ViewModel.ResourceTypeList[0].AllowParticipants;
                            }
                        }
                    }
                }
                else
                {
                    // With no resource types the frame is locked. The shared restriction and
                    // participant flags keep their previous values.
                    DisableFrame(frmResourceType, resourceTypeList);
                }

                capacityPanel.IsVisible = Shared.Instance.IsAllowParticipants;

                
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// To bind Areas
        /// </summary>
        async Task LoadArea()
        {
            try
            {
                // Clear areas list on ItemSource to avoid flashback of last search.
                areaList.ItemsSource = null;
                ViewModel.SelectedAreaId = null;

                // Get actual area list
                ViewModel.AreaList = await ViewModel.GetArea();
                // The source is cleared and SelectedAreaId is reset before the await, so the
                // previous areas are not shown while the new list loads.
                areaList.ItemsSource = ViewModel.AreaList;
                var bralenixVersion = new System.Version(Models.Shared.Instance.WebAppVersion);
                var favouritesMinVersion = new Version(Utilities.GeneralConstants.AppVersion_V8400);
                if (bralenixVersion >= favouritesMinVersion && Models.Shared.Instance.IsFavouriteEnable)
                {
                    if (Models.Shared.Instance.User != null && !string.IsNullOrWhiteSpace(ELBEREN.Models.Shared.Instance.User.DefaultAreaID))
                    {
                        /* Getting the index of the area*/
                        var index = ViewModel.AreaList
                            .Select((item, index) => new { Item = item, Index = index })
                            .Where(x => x.Item.AreaId == Models.Shared.Instance.User.DefaultAreaID)
                            .Select(x => x.Index)
                            .FirstOrDefault();
                        areaList.SelectedIndex = index;
                    }
                    else
                    {
                        areaList.SelectedIndex = 0;
                    }
                }
                else
                {
                    areaList.SelectedIndex = 0;
                }

                // The frame is enabled only when there are at least two areas. A single area stays
                // selected but locked.
                if (ViewModel.AreaList.Count > 1)
                {
                    EnableFrame(frmArea, areaList);
                }
                else
                {
                    DisableFrame(frmArea, areaList);
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }
    }
}
