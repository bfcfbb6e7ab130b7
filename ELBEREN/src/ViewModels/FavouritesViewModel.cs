/*
 * Drives a favourites settings screen: it loads areas, room and desk resource types and the user's
 * saved favourite resources, lets the user search favouritable resources by name and add them to
 * an ordered favourites list, and saves default search criteria plus that list to the server.
 * Loading waits for a "LoadFavouriteDetail" message carrying "Load", then runs areas, resource
 * types and favourites in that order, because the favourites step looks up AllResourceTypeList,
 * which the resource-type step fills. Both a tapped search result and the initial load pass
 * through CommonFavouriteHandleMethod, which appends to SelectedFavouriteListData and broadcasts
 * the whole list on "GenerateDynamicExpander". Deleting removes the item from that list and its
 * row from the expanders in ExpanderStack. User defaults and ids are read from and written back to
 * Shared.Instance.User.
 */
using Microsoft.AppCenter.Crashes;
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.Utilities;
using NodaTime;
using NodaTime.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ELBEREN.ViewModels
{
    /// <summary>
    /// Exposes its lists, selections and visibility flags as notifying properties for the page. The
    /// page must set ExpanderStack before any delete command runs, because RoomDeleteAsyc walks its
    /// children.
    /// </summary>
    public class FavouritesViewModel : BaseViewModel
    {
        #region Declaration
        /// <summary>
        /// Search results shown under the search box; ResourceTextchangeAsyc replaces this with a
        /// new collection on every search.
        /// </summary>
        private ObservableCollection<ResourcelistbasedonPropertyId> resourceData = new ObservableCollection<ResourcelistbasedonPropertyId>();
        private ObservableCollection<Area> areaListData = new ObservableCollection<Area>();
        private ObservableCollection<Neighborhood> neighborhoodListData = new ObservableCollection<Neighborhood>();
        private ObservableCollection<ResourceType> roomResourceTypeListData = new ObservableCollection<ResourceType>();
        private ObservableCollection<ResourceType> deskResourceTypeListData = new ObservableCollection<ResourceType>();

        /// <summary>
        /// The chosen favourites, in the order they were added. FavouritesUpdateAsyc saves them in
        /// this order as a comma-joined id string.
        /// </summary>
        private ObservableCollection<ResourceInfobasedonId> selectedFavouriteListData = new ObservableCollection<ResourceInfobasedonId>();
        /// <summary>
        /// Current picker selections; FavouritesUpdateAsyc reads their ids when saving the default
        /// criteria.
        /// </summary>
        Area selectedAreaListItem;
        Neighborhood selectedNeighborhoodListItem;
        ResourceType selectedRoomResourceTypeListItem;
        ResourceType selectedDeskResourceTypeListItem;
        string searchResourceText;
        string myPrimaryProperty;
        /// <summary>
        /// Picker indexes; the loaders set them to 0 to select the placeholder entry that each list
        /// carries at its front.
        /// </summary>
        int areaSelectedIndex;
        int neighbourHoodSelectedIndex;
        int roomResourceTypeSelectedIndex;
        int deskResourceTypeSelectedIndex;
        bool isResourceListVisible;
        bool isNeighbourhoodFieldVisible;
        bool isRoomResourceTypeVisible;
        bool isDeskResourceTypeVisible;
        /// <summary>
        /// Set true once a tapped resource has been added to the favourites.
        /// </summary>
        bool isSelectedExpanderVisible;
        string selectedResourceTypeName;

        /// <summary>
        /// Full resource-type list from the server, used to map a resource's ResourceTypeId to its
        /// NameByCulture. It keeps its earlier value (initially null) when IsMyBookingsToServices
        /// is true or the response is null.
        /// </summary>
        List<ResourceType> allResourceTypeList;
        /// <summary>
        /// Container of the page's Expander controls; RoomDeleteAsyc removes rows from it directly.
        /// </summary>
        public StackLayout ExpanderStack { get; set; }

        public string SearchByNameText => GeneralConstants.SEARCH_BY_NAME;
        public string MyprimarypropertyText => GeneralConstants.MY_PRIMARY_PROPERTY;
        /// <summary>
        /// Recomputed on every read from the user's language preference, choosing US or British
        /// spelling.
        /// </summary>
        public string FavouriteDetailsText => GetFavouriteDetailsText();
        public string MyDefaultSearchCriteriaText => GeneralConstants.MYDEFAULTSEARCHCRITERIA;
        public string SelectAreaText => GeneralConstants.SELECTAREA;
        public string SelectNeighbourhoodText => GeneralConstants.SELECTNEIGHBOURHOOD;
        public string MyFavouriteResourcesText => GetMyFavouriteResourcesText();
        /// <summary>
        /// Upper-cased on every read.
        /// </summary>
        public string UpdateText => GeneralConstants.UPDATE.ToUpper();
        public string SearchResourceLabelText => GeneralConstants.SEARCH_RESOURCE;
        public string NoneAvailableLabelText => GeneralConstants.NONEAVAILABLE;
        public string FavouriteSettingSavedLabelText => GetFavouriteSettingSavedLabelText();

        /// <summary>
        /// Label for the first entry of the room picker. It returns the LocaleDisplayName of the
        /// page tile with a fixed ListItemId, or CAP_BOOK_A_ROOM when no tiles are loaded or no
        /// tile matches.
        /// </summary>
        public string BookARoomText
        {
            get
            {
                if (Shared.Instance.PageTiles != null)
                {
                    var bookARoom = Shared.Instance.PageTiles.FirstOrDefault(x => x.ListItemId == "0b2caa6a-ad66-4dcd-bd5f-59602ac532cf");
                    if (bookARoom != null)
                    {
                        return bookARoom.LocaleDisplayName;
                    }
                    else
                    {
                        return bookARoom == null ? GeneralConstants.CAP_BOOK_A_ROOM : bookARoom.Name;
                    }
                }
                else
                {
                    return GeneralConstants.CAP_BOOK_A_ROOM;
                }
            }
        }

        /// <summary>
        /// Same lookup as BookARoomText with the desk tile's fixed ListItemId, falling back to
        /// CAP_BOOK_A_DESK.
        /// </summary>
        public string BookADeskText
        {
            get
            {
                if (Shared.Instance.PageTiles != null)
                {
                    var bookADesk = Shared.Instance.PageTiles.FirstOrDefault(x => x.ListItemId == "4b6a8c92-b180-4488-b435-70a1d4338975");

                    if (bookADesk != null)
                    {
                        return bookADesk.LocaleDisplayName;
                    }
                    else
                    {
                        return bookADesk == null ? GeneralConstants.CAP_BOOK_A_DESK : bookADesk.Name;
                    }
                }
                else
                {
                    return GeneralConstants.CAP_BOOK_A_DESK;
                }

            }
        }

        /// <summary>
        /// These collection setters replace the whole collection and raise a change so bindings
        /// pick up the new instance; Add or Remove on an existing collection does not pass through
        /// the setter.
        /// </summary>
        public ObservableCollection<ResourcelistbasedonPropertyId> ResourceData
        {
            set
            {
                resourceData = value;
                OnPropertyChanged(nameof(ResourceData));
            }
            get { return resourceData; }
        }

        public ObservableCollection<Area> AreaListData
        {
            set
            {
                areaListData = value;
                OnPropertyChanged(nameof(AreaListData));
            }
            get { return areaListData; }
        }

        public ObservableCollection<Neighborhood> NeighborhoodListData
        {
            set
            {
                neighborhoodListData = value;
                OnPropertyChanged(nameof(NeighborhoodListData));
            }
            get { return neighborhoodListData; }
        }

        public ObservableCollection<ResourceType> RoomResourceTypeListData
        {
            set
            {
                roomResourceTypeListData = value;
                OnPropertyChanged(nameof(RoomResourceTypeListData));
            }
            get { return roomResourceTypeListData; }
        }

        public ObservableCollection<ResourceType> DeskResourceTypeListData
        {
            set
            {
                deskResourceTypeListData = value;
                OnPropertyChanged(nameof(DeskResourceTypeListData));
            }
            get { return deskResourceTypeListData; }
        }

        /// <summary>
        /// Items are appended with Add, so changes reach the UI through the collection's own change
        /// events, not this setter.
        /// </summary>
        public ObservableCollection<ResourceInfobasedonId> SelectedFavouriteListData
        {
            get { return selectedFavouriteListData; }
            set
            {
                selectedFavouriteListData = value;
                OnPropertyChanged("SelectedFavouriteListData");
            }
        }

        /// <summary>
        /// GetArea sets this to the user's default area when it appears in the loaded list;
        /// GetNeighborhood filters by its AreaId.
        /// </summary>
        public Area SelectedAreaListItem
        {
            get { return selectedAreaListItem; }
            set
            {
                selectedAreaListItem = value;
                OnPropertyChanged("SelectedAreaListItem");
            }
        }
        public Neighborhood SelectedNeighborhoodListItem
        {
            get { return selectedNeighborhoodListItem; }
            set
            {
                selectedNeighborhoodListItem = value;
                OnPropertyChanged("SelectedNeighborhoodListItem");
            }
        }

        public ResourceType SelectedRoomResourceTypeListItem
        {
            get { return selectedRoomResourceTypeListItem; }
            set
            {
                selectedRoomResourceTypeListItem = value;
                OnPropertyChanged("SelectedRoomResourceTypeListItem");
            }
        }

        public ResourceType SelectedDeskResourceTypeListItem
        {
            get { return selectedDeskResourceTypeListItem; }
            set
            {
                selectedDeskResourceTypeListItem = value;
                OnPropertyChanged("SelectedDeskResourceTypeListItem");
            }
        }

        public string SearchResourceText
        {
            get { return searchResourceText; }
            set
            {
                searchResourceText = value;
                OnPropertyChanged("SearchResourceText");
            }
        }

        public string MyPrimaryProperty
        {
            get { return myPrimaryProperty; }
            set
            {
                myPrimaryProperty = value;
                OnPropertyChanged("MyPrimaryProperty");
            }
        }

        /// <summary>
        /// Index 0 is the "select area" placeholder with an empty AreaId.
        /// </summary>
        public int AreaSelectedIndex
        {
            get { return areaSelectedIndex; }
            set
            {
                areaSelectedIndex = value;
                OnPropertyChanged("AreaSelectedIndex");
            }
        }
        public int NeighbourHoodSelectedIndex
        {
            get { return neighbourHoodSelectedIndex; }
            set
            {
                neighbourHoodSelectedIndex = value;
                OnPropertyChanged("NeighbourHoodSelectedIndex");
            }
        }

        public int RoomResourceTypeSelectedIndex
        {
            get { return roomResourceTypeSelectedIndex; }
            set
            {
                roomResourceTypeSelectedIndex = value;
                OnPropertyChanged("RoomResourceTypeSelectedIndex");
            }
        }

        public int DeskResourceTypeSelectedIndex
        {
            get { return deskResourceTypeSelectedIndex; }
            set
            {
                deskResourceTypeSelectedIndex = value;
                OnPropertyChanged("DeskResourceTypeSelectedIndex");
            }
        }

        public bool IsResourceListVisible
        {
            get { return isResourceListVisible; }
            set
            {
                isResourceListVisible = value;
                OnPropertyChanged("IsResourceListVisible");
            }
        }

        public bool IsNeighbourhoodFieldVisible
        {
            get { return isNeighbourhoodFieldVisible; }
            set
            {
                isNeighbourhoodFieldVisible = value;
                OnPropertyChanged("IsNeighbourhoodFieldVisible");
            }
        }

        public bool IsRoomResourceTypeVisible
        {
            get { return isRoomResourceTypeVisible; }
            set
            {
                isRoomResourceTypeVisible = value;
                OnPropertyChanged("IsRoomResourceTypeVisible");
            }
        }

        public bool IsDeskResourceTypeVisible
        {
            get { return isDeskResourceTypeVisible; }
            set
            {
                isDeskResourceTypeVisible = value;
                OnPropertyChanged("IsDeskResourceTypeVisible");
            }
        }

        public bool IsSelectedExpanderVisible
        {
            get { return isSelectedExpanderVisible; }
            set
            {
                isSelectedExpanderVisible = value;
                OnPropertyChanged("IsSelectedExpanderVisible");
            }
        }

        /// <summary>
        /// Culture name of the type of the most recently tapped resource.
        /// </summary>
        public string SelectedResourceTypeName
        {
            get { return selectedResourceTypeName; }
            set
            {
                selectedResourceTypeName = value;
                OnPropertyChanged("SelectedResourceTypeName");
            }
        }

        /// <summary>
        /// Filled by GetResourceTypesForRoom_Desk and needed by both ResourceTappedAsyc and
        /// GetFavouriteResourcesList.
        /// </summary>
        public List<ResourceType> AllResourceTypeList
        {
            get { return allResourceTypeList; }
            set
            {
                allResourceTypeList = value;
                OnPropertyChanged("AllResourceTypeList");
            }
        }

        /// <summary>
        /// Each read builds a new Command. The async lambdas run as fire-and-forget actions, so
        /// each called method catches its own exceptions and reports them to App Center.
        /// </summary>
        public ICommand ResourceTappedCommand => new Command<ResourcelistbasedonPropertyId>(async (arg) => await ResourceTappedAsyc(arg));
        public ICommand ResourceTextchangeCommand => new Command(async () => await ResourceTextchangeAsyc());
        public ICommand AreaSelectedChangedCommand => new Command(async () => await AreaSelectedChangedAsyc());

        public ICommand FavouritesUpdateCommand => new Command(async () => await FavouritesUpdateAsyc());

        /// <summary>
        /// The delete command runs synchronously with the tapped favourite item.
        /// </summary>
        public ICommand ResourceDeleteCommand => new Command<ResourceInfobasedonId>((arg) => RoomDeleteAsyc(arg));
        #endregion

        /// <summary>
        /// Stores the API helper and primary property name, then defers all loading until a
        /// "LoadFavouriteDetail" message with sender string.Empty and argument "Load" arrives.
        /// </summary>
        public FavouritesViewModel(IApiHelper apiHelper)
        {
            _client = apiHelper;
            MyPrimaryProperty = Shared.Instance.PrimaryPropertyName;


            MessagingCenter.Subscribe<string, string>(string.Empty, "LoadFavouriteDetail", async (sender, args) =>
            {
                if (args == "Load")
                {
                    // Each loader below also sets IsBusy true at its start and false at its end,
                    // so the flag stays cleared after the last one.
                    IsBusy = true;

                    // Order matters: GetResourceTypesForRoom_Desk fills AllResourceTypeList, which
                    // GetFavouriteResourcesList needs to name each favourite's type.
                    await GetArea();
                    await GetResourceTypesForRoom_Desk();
                    await GetFavouriteResourcesList();

                    // Unsubscribes after the first load, so further "Load" messages do nothing for
                    // this instance.
                    MessagingCenter.Unsubscribe<string, string>("", "LoadFavouriteDetail");

                }
            });
        }

        /// <summary>
        /// Lower-cases the preference so "en-US" matches "en-us"; en-gb and every other culture
        /// share the British spelling, and a null constant becomes an empty string. It requires
        /// Shared.Instance.User and its LanguagePreference to be non-null.
        /// </summary>
        private string GetFavouriteDetailsText()
        {
            switch (Shared.Instance.User.LanguagePreference.ToLower())
            {
                case "en-us":
                    return GeneralConstants.CAP_FAVORITESDETAILS ?? string.Empty;

                case "en-gb":
                    return GeneralConstants.CAP_FAVOURITESDETAILS ?? string.Empty;

                default:
                    return GeneralConstants.CAP_FAVOURITESDETAILS ?? string.Empty;
            }
        }

        /// <summary>
        /// Same culture switch as GetFavouriteDetailsText, for the favourites list heading.
        /// </summary>
        private string GetMyFavouriteResourcesText()
        {
            switch (Shared.Instance.User.LanguagePreference.ToLower())
            {
                case "en-us":
                    return GeneralConstants.MYFAVORITERESOURCES ?? string.Empty;

                case "en-gb":
                    return GeneralConstants.MYFAVOURITERESOURCES ?? string.Empty;

                default:
                    return GeneralConstants.MYFAVOURITERESOURCES ?? string.Empty;
            }
        }

        /// <summary>
        /// Same culture switch, for the text of the alert shown after a successful save.
        /// </summary>
        private string GetFavouriteSettingSavedLabelText()
        {
            switch (Shared.Instance.User.LanguagePreference.ToLower())
            {
                case "en-us":
                    return GeneralConstants.FAVORITESSETTINGSAVED ?? string.Empty;

                case "en-gb":
                    return GeneralConstants.FAVOURITESSETTINGSAVED ?? string.Empty;

                default:
                    return GeneralConstants.FAVOURITESSETTINGSAVED ?? string.Empty;
            }
        }

        /// <summary>
        /// Posts the user's primary property and role, then keeps only resources whose
        /// AllowFavourites is true. Any exception is logged and the list comes back empty, so
        /// callers never receive null. Results are fetched again on every call; nothing is cached.
        /// </summary>
        public async Task<List<ResourcelistbasedonPropertyId>> LoadResource()
        {
            IsBusy = true;
            List<ResourcelistbasedonPropertyId> allowedFavouriteResources = new List<ResourcelistbasedonPropertyId>();
            try
            {
                // ConfigureAwait(false) lets the rest of the method, including the IsBusy update,
                // continue on a thread-pool thread.
                var resourcesResponse = await _client.PostJsonAsync<object, List<ResourcelistbasedonPropertyId>>("/api/Resource/GetResourcesAndArea", new
                {
                    PropertyId = Shared.Instance.User.PrimaryPropertyId,
                    RoleId = Shared.Instance.User.RoleId
                }).ConfigureAwait(false);

                // A null or empty response leaves the empty list in place.
                if (resourcesResponse != null && resourcesResponse.Any())
                {
                    allowedFavouriteResources = resourcesResponse.Where(x => x.AllowFavourites).ToList();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Runs after the catch as well, so IsBusy is cleared even when the request fails.
            IsBusy = false;
            return allowedFavouriteResources;
        }

        /// <summary>
        /// Handles a tap on a search result: it hides the results, fetches the resource's details,
        /// records its type's culture name, adds it to the favourites and clears the search text.
        /// Null arguments and resources that do not allow favourites are ignored.
        /// </summary>
        private async Task ResourceTappedAsyc(ResourcelistbasedonPropertyId arg)
        {
            try
            {
                if (arg != null && arg.AllowFavourites)
                {
                    IsResourceListVisible = false;

                    // Without ConfigureAwait(false), the continuation resumes on the captured
                    // context, so the property updates below run where the tap was raised.
                    var isFavouriteResourceAvailable = await _client.GetJsonAsync<ResourceInfobasedonId>(string.Format("/api/ResourceOnlyInfo/{0}", arg.ResourceId));

                    // The type pattern fails on a null response, so nothing is added and the
                    // results simply stay hidden.
                    if (isFavouriteResourceAvailable is ResourceInfobasedonId response)
                    {
                        IsSelectedExpanderVisible = true;

                        // When no loaded type matches, FirstOrDefault returns null, the
                        // dereference throws, and the catch logs it; the favourites list is left
                        // unchanged.
                        var resourceCultureName = AllResourceTypeList.FirstOrDefault(x => x.ResourceTypeId == response.ResourceTypeId).NameByCulture;
                        SelectedResourceTypeName = resourceCultureName;

                        CommonFavouriteHandleMethod(response, resourceCultureName);

                        // Clears only the search text; ResourceData keeps its last results until
                        // the next search.
                        SearchResourceText = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Adds a display copy of the resource, with the culture type name and a delete icon,
        /// unless an item with the same ResourceId is already present. It then broadcasts the whole
        /// list on "GenerateDynamicExpander", even when nothing new was added. A null response or a
        /// blank ResourceTypeName adds nothing and sends nothing.
        /// </summary>
        private void CommonFavouriteHandleMethod(ResourceInfobasedonId response, string resourceCultureName)
        {
            try
            {
                if (response != null && !string.IsNullOrWhiteSpace(response.ResourceTypeName))
                {
                    // The two branches together mean "add when no item has this ResourceId". For
                    // example, with [A, B], adding B leaves the list as it is but still sends the
                    // message, while adding C gives [A, B, C].
                    if (SelectedFavouriteListData != null && SelectedFavouriteListData.Count == 0)
                    {
                        SelectedFavouriteListData.Add(new ResourceInfobasedonId()
                        {
                            ResourceTypeName = resourceCultureName,
                            DisplayName = response.DisplayName,
                            Name = response.Name,
                            ResourceId = response.ResourceId,
                            DeleteIcon = "delete.png"
                        });
                    }
                    else if (SelectedFavouriteListData != null && SelectedFavouriteListData.Count >= 1 &&
                       SelectedFavouriteListData.FirstOrDefault(x => x.ResourceId == response.ResourceId) == null)
                    {
                        SelectedFavouriteListData.Add(new ResourceInfobasedonId()
                        {
                            ResourceTypeName = resourceCultureName,
                            DisplayName = response.DisplayName,
                            Name = response.Name,
                            ResourceId = response.ResourceId,
                            DeleteIcon = "delete.png"
                        });
                    }

                    // Listeners receive the live collection instance, not a copy.
                    MessagingCenter.Send(string.Empty, "GenerateDynamicExpander", SelectedFavouriteListData);
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Runs on each change to the search text. Fewer than 3 characters, or whitespace only,
        /// clears and hides the results; otherwise it reloads the allowed resources, drops those
        /// already chosen, keeps the name matches and sorts them by DisplayName.
        /// </summary>
        private async Task ResourceTextchangeAsyc()
        {
            try
            {

                // For example, "co" clears the list, while "con" triggers a server query.
                if (!string.IsNullOrWhiteSpace(SearchResourceText) && SearchResourceText.Length >= 3)
                {
                    var allResources = await LoadResource();

                    if (allResources != null && allResources.Any())
                    {
                        if (SelectedFavouriteListData != null && SelectedFavouriteListData.Any())
                        {
                            // A prefix match also passes the IndexOf test, so any DisplayName that
                            // contains the text anywhere, ignoring case, is kept. For example,
                            // "con" matches "Conference A" and "Big Con Room", while items whose
                            // ResourceId is already among the favourites are left out.
                            var resources = allResources
                                          .Where(resource => !SelectedFavouriteListData.Any(selected => selected.ResourceId == resource.ResourceId))
                                          .Where(obj => obj.DisplayName.StartsWith(SearchResourceText, StringComparison.OrdinalIgnoreCase) || obj.DisplayName.IndexOf(SearchResourceText, StringComparison.OrdinalIgnoreCase) >= 0)
                                          .OrderBy(obj => obj.DisplayName)
                                          .ToList();

                            if (resources != null && resources.Any())
                            {
                                // A new collection is assigned each time so the bound list
                                // rebinds; the list is shown only when at least one match remains.
                                ResourceData = new ObservableCollection<ResourcelistbasedonPropertyId>(resources);
                                IsResourceListVisible = true;
                            }
                            else
                            {
                                ResourceData = new ObservableCollection<ResourcelistbasedonPropertyId>();
                                IsResourceListVisible = false;
                            }
                        }
                        else
                        {
                            // Nothing is chosen yet, so only the name filter and sort apply.
                            var resources = allResources
                                .Where(obj => obj.DisplayName.StartsWith(SearchResourceText, StringComparison.OrdinalIgnoreCase) || obj.DisplayName.IndexOf(SearchResourceText, StringComparison.OrdinalIgnoreCase) >= 0)
                                .OrderBy(obj => obj.DisplayName)
                                .ToList();

                            if (resources != null && resources.Any())
                            {
                                ResourceData = new ObservableCollection<ResourcelistbasedonPropertyId>(resources);
                                IsResourceListVisible = true;
                            }
                            else
                            {
                                ResourceData = new ObservableCollection<ResourcelistbasedonPropertyId>();
                                IsResourceListVisible = false;
                            }
                        }
                    }
                    else
                    {
                        // The server returned no favouritable resources, or the request failed.
                        ResourceData = new ObservableCollection<ResourcelistbasedonPropertyId>();
                        IsResourceListVisible = false;
                    }
                }
                else
                {
                    ResourceData = new ObservableCollection<ResourcelistbasedonPropertyId>();
                    IsResourceListVisible = false;
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Posts for all areas in the organisation, pairs the sorted names back to their ids, puts
        /// an empty-id "select area" placeholder first and preselects the user's default area. On
        /// failure the exception is logged and the previous AreaListData is kept.
        /// </summary>
        public async Task GetArea()
        {
            IsBusy = true;
            try
            {
                List<Area> areaList = new List<Area>();

                var areaListResponse = await _client.PostJsonAsync<object, List<Area>>("/api/Area", new { PropertyId = Shared.Instance.User.PrimaryPropertyId, AllAreaInOrg = true, FindAreaBasedOnProperty = false }).ConfigureAwait(false);

                // With a null response only the placeholder ends up in the list.
                if (areaListResponse == null) { areaListResponse = new List<Area>(); }

                // Names are sorted with AlphanumComparator, and each sorted name is paired back
                // with the AreaId of an area of that name not yet used, so areas that share a
                // name keep their own ids.
                var arrayAreaListName = areaListResponse.Select(i => i.Name.ToString()).ToArray();

                // Casting to Array selects the Array.Sort(Array, IComparer) overload, so the names
                // are ordered by AlphanumComparator.
                Array.Sort((Array)arrayAreaListName, new AlphanumComparator());

                // Each row holds a name in column 0 and an AreaId in column 1; usedArea marks the
                // source entries already paired.
                var areaListKey = new string[areaListResponse.Count, 2];
                bool[] usedArea = new bool[areaListResponse.Count];

                for (var i = 0; i < arrayAreaListName.Length; i++)
                {
                    for (int j = 0; j < areaListResponse.Count; j++)
                    {
                        // Worked example: the response is [X1 "B", X2 "A", X3 "A"] and the sorted
                        // names are ["A","A","B"]. Row 0 takes X2, row 1 skips the used X2 and
                        // takes X3, and row 2 takes X1, giving the ids X2, X3, X1.
                        if (!usedArea[j] && arrayAreaListName[i] == areaListResponse[j].Name)
                        {
                            areaListKey[i, 0] = areaListResponse[j].Name;
                            areaListKey[i, 1] = areaListResponse[j].AreaId;
                            usedArea[j] = true;
                            break;
                        }
                    }
                }

                // Length of a two-dimensional array counts every cell, so Length / 2 is the number
                // of rows.
                for (var i = 0; i < areaListKey.Length / 2; i++)
                {
                    // Inserting at i on a list of length i appends, which keeps the sorted order.
                    areaList.Insert(i, new Area { AreaId = areaListKey[i, 1], Name = areaListKey[i, 0] });
                }

                // The placeholder shifts the sorted areas to indexes 1 through n, so index 0
                // always means no area chosen.
                areaList.Insert(0, new Area { AreaId = "", Name = GeneralConstants.SELECTAREA });

                AreaListData = new ObservableCollection<Area>(areaList);


                // When the default area is found, only SelectedAreaListItem is set and the index
                // is left alone; when it is missing or there is no default, index 0 selects the
                // placeholder.
                if (Shared.Instance.User != null && !string.IsNullOrEmpty(Shared.Instance.User.DefaultAreaID) && AreaListData != null && AreaListData.Any())
                {
                    var defArea = AreaListData.FirstOrDefault(x => x.AreaId == Shared.Instance.User.DefaultAreaID);

                    if (defArea != null)
                    {
                        SelectedAreaListItem = defArea;
                    }
                    else
                    {
                        AreaSelectedIndex = 0;
                    }
                }
                else
                {
                    AreaSelectedIndex = 0;
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Loads all neighbourhoods, keeps the active ones, narrows them to the primary property
        /// (unless its id is empty) and then to the selected area (unless the placeholder is
        /// selected), sorts by display name and adds a placeholder with id 0. The field is shown
        /// only when at least one real neighbourhood remains.
        /// </summary>
        public async Task GetNeighborhood()
        {
            IsBusy = true;
            try
            {
                List<Neighborhood> neighborhoodList = new List<Neighborhood>();

                var neighbourResponse = await _client.GetJsonAsync<List<Neighborhood>>("/api/Neighbourhood/GetNeighbourhoodInfoList").ConfigureAwait(false);

                if (neighbourResponse != null && neighbourResponse.Any())
                {
                    neighborhoodList = neighbourResponse.Where(x => x.IsActive == true).ToList();
                }

                // filtered based on Userproperty id
                List<Neighborhood> propertyBasedNH = Shared.Instance.User.PrimaryPropertyId != "" ? neighborhoodList.Where(w => w.PropertyId == Shared.Instance.User.PrimaryPropertyId).ToList() : neighborhoodList;
                // SelectedAreaListItem must be non-null whenever property-matching neighbourhoods
                // exist. For example, with 5 neighbourhoods in the property and 2 of them in area
                // A1, selecting A1 yields 2 entries, while the empty-id placeholder yields all 5.
                List<Neighborhood> filterbasedNH = (propertyBasedNH != null && propertyBasedNH.Count > 0) ? SelectedAreaListItem.AreaId != "" ? propertyBasedNH.Where(w => w.AreaId == SelectedAreaListItem.AreaId).ToList() : propertyBasedNH : null;

                List<Neighborhood> neighborhoods = new List<Neighborhood>();
                if (filterbasedNH == null) { filterbasedNH = new List<Neighborhood>(); }

                // Uses the same sort-and-pair scheme as GetArea, keyed on DisplayName, with the
                // NeighbourhoodId carried as a string.
                var arrayNeighNames = filterbasedNH.Select(i => i.DisplayName.ToString()).ToArray();
                Array.Sort((Array)arrayNeighNames, new AlphanumComparator());

                var neighNameKeyValuePair = new string[filterbasedNH.Count, 2];
                bool[] usedNeighbourhood = new bool[filterbasedNH.Count];

                for (var i = 0; i < arrayNeighNames.Length; i++)
                {
                    for (int j = 0; j < filterbasedNH.Count; j++)
                    {
                        if (!usedNeighbourhood[j] && arrayNeighNames[i] == filterbasedNH[j].DisplayName)
                        {
                            neighNameKeyValuePair[i, 0] = filterbasedNH[j].DisplayName;
                            neighNameKeyValuePair[i, 1] = filterbasedNH[j].NeighbourhoodId.ToString();
                            usedNeighbourhood[j] = true;
                            break;
                        }
                    }
                }


                for (var i = 0; i < neighNameKeyValuePair.Length / 2; i++)
                {
                    // The id is parsed back from its string with Convert.ToInt16; an id outside
                    // the Int16 range throws, and the catch then logs it and keeps the previous
                    // list.
                    neighborhoods.Insert(i, new Neighborhood { NeighbourhoodId = Convert.ToInt16(neighNameKeyValuePair[i, 1]), DisplayName = neighNameKeyValuePair[i, 0] });
                }


                // Only the placeholder's spelling depends on the culture; en-us uses the US
                // spelling and every other culture the British one.
                var cultureName = Shared.Instance.User.LanguagePreference.ToLower();

                if (cultureName == "en-us")
                {
                    neighborhoods.Insert(0, new Neighborhood() { NeighbourhoodId = 0, DisplayName = GeneralConstants.SELECTNEIGHBORHOOD });
                }
                else if (cultureName == "en-gb")
                {
                    neighborhoods.Insert(0, new Neighborhood() { NeighbourhoodId = 0, DisplayName = GeneralConstants.SELECTNEIGHBOURHOOD });
                }
                else
                {
                    neighborhoods.Insert(0, new Neighborhood() { NeighbourhoodId = 0, DisplayName = GeneralConstants.SELECTNEIGHBOURHOOD });
                }

                NeighborhoodListData = new ObservableCollection<Neighborhood>(neighborhoods);

                // A count above 1 means at least one real neighbourhood beyond the placeholder.
                if (NeighborhoodListData != null && NeighborhoodListData.Count > 1)
                {
                    IsNeighbourhoodFieldVisible = true;
                    if (Shared.Instance.User != null && Shared.Instance.User.DefaultNeighbourhoodId != 0 && NeighborhoodListData != null && NeighborhoodListData.Any())
                    {
                        // This becomes null when the user's default neighbourhood is not in the
                        // filtered list.
                        SelectedNeighborhoodListItem = NeighborhoodListData.FirstOrDefault(x => x.NeighbourhoodId == Shared.Instance.User.DefaultNeighbourhoodId);
                        // The index is set on the main thread, after the new item list is in
                        // place; IndexOf finds the selected item by reference in the same
                        // collection.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (SelectedNeighborhoodListItem != null)
                            {
                                NeighbourHoodSelectedIndex = NeighborhoodListData.IndexOf(SelectedNeighborhoodListItem);
                            }
                            else
                            {
                                NeighbourHoodSelectedIndex = 0;
                            }
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            NeighbourHoodSelectedIndex = 0;
                        });
                    }
                }
                else
                {
                    // The field is hidden; the current neighbourhood selection is not changed
                    // here.
                    IsNeighbourhoodFieldVisible = false;

                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Posts property, role and culture to get resource types. Unless IsMyBookingsToServices is
        /// set, it keeps the full list, splits it by SpaceType into room and desk lists, puts a "0"
        /// entry labelled with the tile text at the front of each and preselects the user's
        /// defaults. When the flag is set or the response is null, none of these properties change.
        /// </summary>
        public async Task GetResourceTypesForRoom_Desk()
        {
            IsBusy = true;
            try
            {
                List<ResourceType> resourceTypeList = new List<ResourceType>();

                var resourceTypeListResponse = await _client.PostJsonAsync<object, List<ResourceType>>("/api/ResourceType/GetResourceTypeListByPropertyIdRoleId", new
                {
                    PropertyId = Shared.Instance.User.PrimaryPropertyId,
                    RoleId = Shared.Instance.User.RoleId,
                    Culture = Shared.Instance.User.LanguagePreference

                }).ConfigureAwait(false);

                if (resourceTypeListResponse != null)
                {
                    if (!Shared.Instance.IsMyBookingsToServices)
                    {
                        AllResourceTypeList = resourceTypeListResponse;

                        // Types are split by comparing SpaceType with two fixed ids: the first set
                        // goes to the room picker and the second to the desk picker.
                        List<ResourceType> roomResourceTypeList = resourceTypeListResponse.Where(r => r.SpaceType == "d1fcf59a-64ba-4082-912b-b409763b5f25").ToList();
                        List<ResourceType> deskResourceTypeList = resourceTypeListResponse.Where(r => r.SpaceType == "5315f213-e37f-4951-9ea1-746562dd0251").ToList();

                        roomResourceTypeList.Insert(0, new ResourceType() { ResourceTypeId = "0", NameByCulture = BookARoomText });
                        deskResourceTypeList.Insert(0, new ResourceType() { ResourceTypeId = "0", NameByCulture = BookADeskText });

                        // This check always passes after the Insert above, so a room list is
                        // always assigned.
                        if (roomResourceTypeList != null && roomResourceTypeList.Any())
                        {
                            RoomResourceTypeListData = new ObservableCollection<ResourceType>(roomResourceTypeList);

                            // A count of 1 means only the placeholder is present, so it is swapped
                            // for a single NoneAvailable entry. For example, a response with 3
                            // desk types and no room types yields a one-entry room picker and a
                            // four-entry desk picker.
                            if (RoomResourceTypeListData.Count == 1)
                            {
                                roomResourceTypeList.Clear();
                                roomResourceTypeList.Insert(0, new ResourceType() { ResourceTypeId = "0", NameByCulture = NoneAvailableLabelText });
                                RoomResourceTypeListData = new ObservableCollection<ResourceType>(roomResourceTypeList);
                                RoomResourceTypeSelectedIndex = 0;
                            }
                            else
                            {
                                // A default id that is not in the list leaves
                                // SelectedRoomResourceTypeListItem null and falls back to index 0.
                                if (Shared.Instance.User != null && !string.IsNullOrEmpty(Shared.Instance.User.DefaultRoomResourceTypeId) && RoomResourceTypeListData != null && RoomResourceTypeListData.Any())
                                {
                                    SelectedRoomResourceTypeListItem = RoomResourceTypeListData.FirstOrDefault(p => p.ResourceTypeId ==
                                    Shared.Instance.User.DefaultRoomResourceTypeId);

                                    if (SelectedRoomResourceTypeListItem == null)
                                    {
                                        RoomResourceTypeSelectedIndex = 0;
                                    }
                                }
                                else
                                {
                                    RoomResourceTypeSelectedIndex = 0;
                                }
                            }

                        }
                        // Desk handling mirrors the room logic: NoneAvailable when only the
                        // placeholder remains, otherwise the user's default or index 0.
                        if (deskResourceTypeList != null && deskResourceTypeList.Any())
                        {
                            DeskResourceTypeListData = new ObservableCollection<ResourceType>(deskResourceTypeList);

                            if (DeskResourceTypeListData.Count == 1)
                            {
                                deskResourceTypeList.Clear();
                                deskResourceTypeList.Insert(0, new ResourceType() { ResourceTypeId = "0", NameByCulture = NoneAvailableLabelText });
                                DeskResourceTypeListData = new ObservableCollection<ResourceType>(deskResourceTypeList);
                                DeskResourceTypeSelectedIndex = 0;
                            }
                            else
                            {
                                if (Shared.Instance.User != null && !string.IsNullOrEmpty(Shared.Instance.User.DefaultDeskResourceTypeId) && DeskResourceTypeListData != null && DeskResourceTypeListData.Any())
                                {
                                    SelectedDeskResourceTypeListItem = DeskResourceTypeListData.FirstOrDefault(p => p.ResourceTypeId ==
                                    Shared.Instance.User.DefaultDeskResourceTypeId);

                                    if (SelectedDeskResourceTypeListItem == null)
                                    {

                                        DeskResourceTypeSelectedIndex = 0;
                                    }
                                }
                                else
                                {
                                    DeskResourceTypeSelectedIndex = 0;
                                }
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
        }

        /// <summary>
        /// Reloads the neighbourhoods for the new area only when IsBaseVersionEqualOrGreater_V8 is
        /// set; otherwise a change of area does nothing here.
        /// </summary>
        private async Task AreaSelectedChangedAsyc()
        {
            try
            {
                Area selectedArea = SelectedAreaListItem;

                if (Shared.Instance.IsBaseVersionEqualOrGreater_V8)
                {
                    await GetNeighborhood();
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Saves in two posts: first the default search criteria, then the favourites list. Only
        /// when both report success are the new defaults copied into Shared.Instance.User and a
        /// confirmation alert shown; otherwise the method ends without any message.
        /// </summary>
        private async Task FavouritesUpdateAsyc()
        {
            SaveFavouriteDefaultCriteriaRequest defaultSearchRequest = null;

            try
            {
                IsBusy = true;

                // Placeholder selections become "no default": an empty AreaId becomes null,
                // neighbourhood id 0 stays 0, and resource type id "0" becomes null.
                defaultSearchRequest = new SaveFavouriteDefaultCriteriaRequest()
                {
                    AppUserId = Shared.Instance.User.AppUserId,
                    DefaultAreaId = SelectedAreaListItem != null && !string.IsNullOrWhiteSpace(SelectedAreaListItem.AreaId) ? SelectedAreaListItem.AreaId : null,
                    DefaultNeighbourhoodId = SelectedNeighborhoodListItem != null && SelectedNeighborhoodListItem.NeighbourhoodId != 0 ? SelectedNeighborhoodListItem.NeighbourhoodId : 0,
                    DefaultRoomResourceTypeId = SelectedRoomResourceTypeListItem != null && !string.IsNullOrWhiteSpace(SelectedRoomResourceTypeListItem.ResourceTypeId) && SelectedRoomResourceTypeListItem.ResourceTypeId != "0" ? SelectedRoomResourceTypeListItem.ResourceTypeId : null,
                    DefaultDeskResourceTypeId = SelectedDeskResourceTypeListItem != null && !string.IsNullOrWhiteSpace(SelectedDeskResourceTypeListItem.ResourceTypeId) && SelectedDeskResourceTypeListItem.ResourceTypeId != "0" ? SelectedDeskResourceTypeListItem.ResourceTypeId : null,
                };
                var defaultSearchResponse = await _client.PostJsonAsync<object, SaveFavouriteDefaultCriteriaResponse>("/api/AppUserDetail/SaveAppUserFaviourateDetail", defaultSearchRequest).ConfigureAwait(false);


                // Ids are joined in list order, so [R1, R2] becomes "R1,R2"; an empty list yields
                // an empty string, which is then sent as null.
                string[] resourceIdArray = new string[] { };

                if (SelectedFavouriteListData != null && SelectedFavouriteListData.Any())
                {
                    resourceIdArray = SelectedFavouriteListData.Select(x => x.ResourceId).ToArray();
                }

                string resourceOrder = string.Join(",", resourceIdArray);

                List<SaveFavouriteResourcesRequest> favouriteResourcesRequestList = new List<SaveFavouriteResourcesRequest>();
                SaveFavouriteResourcesRequest favouriteResourcesRequest = new SaveFavouriteResourcesRequest()
                {
                    UserFavouritesId = !string.IsNullOrWhiteSpace(Shared.Instance.UserFavouritesId) ? Shared.Instance.UserFavouritesId : null,
                    FavouriteType = 4,
                    ForeignSystemContactId = Shared.Instance.User.AppUserId,
                    PropertyId = Shared.Instance.User.PrimaryPropertyId,
                    ResourceIds = !string.IsNullOrWhiteSpace(resourceOrder) ? resourceOrder : null
                };
                favouriteResourcesRequestList.Add(favouriteResourcesRequest);

                // This post runs whatever the first call returned.
                var favouriteResourcesResponse = await _client.PostJsonAsync<object, List<SaveFavouriteResourcesResponse>>("/api/UserFavourites/SaveUserFavourites", favouriteResourcesRequestList).ConfigureAwait(false);


                if (defaultSearchResponse != null && defaultSearchResponse.Result)
                {
                    // Success requires the criteria result to be true and the first favourites
                    // response entry to carry a non-blank UserFavouritesId.
                    if (favouriteResourcesResponse != null && favouriteResourcesResponse.Any() && !string.IsNullOrWhiteSpace(favouriteResourcesResponse.FirstOrDefault().UserFavouritesId))
                    {
                        // The continuation may be on a pool thread because of
                        // ConfigureAwait(false), so the user update and the alert are queued to
                        // the main thread. Later runs of GetArea and the other loaders preselect
                        // these stored defaults.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (defaultSearchRequest != null)
                            {
                                Shared.Instance.User.DefaultAreaID = defaultSearchRequest.DefaultAreaId;
                                Shared.Instance.User.DefaultNeighbourhoodId = defaultSearchRequest.DefaultNeighbourhoodId;
                                Shared.Instance.User.DefaultRoomResourceTypeId = defaultSearchRequest.DefaultRoomResourceTypeId;
                                Shared.Instance.User.DefaultDeskResourceTypeId = defaultSearchRequest.DefaultDeskResourceTypeId;
                            }
                            await Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, FavouriteSettingSavedLabelText, MessageConstants.Alert_Ok);
                        });
                    }
                }
                // Cleared before the queued alert runs.
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Fetches the details of each stored favourite id in turn and adds it through
        /// CommonFavouriteHandleMethod, so blank ids and duplicates are skipped. An exception on
        /// any id ends the loop, so the ids after it are not loaded.
        /// </summary>
        async Task GetFavouriteResourcesList()
        {
            try
            {
                IsBusy = true;
                if (Shared.Instance.FavouriteResourcesIds != null && Shared.Instance.FavouriteResourcesIds.Any())
                {
                    foreach (var resourceId in Shared.Instance.FavouriteResourcesIds)
                    {
                        if (!string.IsNullOrWhiteSpace(resourceId))
                        {
                            var isFavouriteResourceAvailable = await _client.GetJsonAsync<ResourceInfobasedonId>(string.Format("/api/ResourceOnlyInfo/{0}", resourceId)).ConfigureAwait(false);

                            if (isFavouriteResourceAvailable is ResourceInfobasedonId response)
                            {
                                // This relies on AllResourceTypeList being filled by
                                // GetResourceTypesForRoom_Desk, which the load sequence runs just
                                // before this method.
                                var resourceCultureName = AllResourceTypeList.FirstOrDefault(x => x.ResourceTypeId == response.ResourceTypeId).NameByCulture;
                                CommonFavouriteHandleMethod(response, resourceCultureName);
                            }
                        }
                    }
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Removes a favourite from SelectedFavouriteListData and removes its row from the
        /// expanders in ExpanderStack, hiding any expander that ends up with no rows.
        /// </summary>
        private void RoomDeleteAsyc(ResourceInfobasedonId arg)
        {
            try
            {
                if (arg != null && SelectedFavouriteListData != null && SelectedFavouriteListData.Any())
                {
                    // The existence check matches on ResourceId.
                    var selectedItem = SelectedFavouriteListData.FirstOrDefault(x => x.ResourceId == arg.ResourceId);

                    // Remove selectedItem from list
                    if (selectedItem != null)
                    {
                        // Removes arg itself, using the collection's equality comparison, once a
                        // favourite with the same ResourceId is known to be present.
                        SelectedFavouriteListData.Remove(arg);
                    }

                    // Remove selectedItem from Dynamic expander
                    foreach (var child in ExpanderStack.Children)
                    {
                        if (child is Expander expander)
                        {
                            if (expander.Content is StackLayout contentStack)
                            {
                                var filterHorStack = contentStack.Children.FirstOrDefault(verticalStack =>
                                {
                                    if (verticalStack is StackLayout vertStack)
                                    {
                                        // The removal happens inside the predicate: the && runs
                                        // Remove only when a child horizontal stack holds a
                                        // matching label, and the true result stops
                                        // FirstOrDefault. At most one row per expander is
                                        // therefore removed.
                                        return vertStack.Children.OfType<StackLayout>().Any(horStack => horStack.Children.OfType<Label>().Any(label => label.Text == arg.Name)) && contentStack.Children.Remove(vertStack);
                                    }
                                    return false;
                                });

                                // An expander with no rows left is hidden.
                                expander.IsVisible = contentStack.Children.Count > 0 ? true : false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
        }

    }
}
