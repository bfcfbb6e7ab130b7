/*
 * Fetches and caches the add-on services for a resource, and decides whether the Client/Matter and
 * code lookup fields appear while a booking is created or edited.
 * LoadClientMatterAndGLCodeLookupBasedonBookingorResourceType gathers the chargeback-enabled
 * add-ons from Shared.Instance.Addons and Shared.Instance.ResourceAutoAddonsList. It posts their
 * type ids, total cost and the booking type to the chargeback API, then fetches the lookup
 * configurations and sets the visibility and edit-state properties.
 * LoadClientMasterOnSearchConfiguration turns the five search-column flags in
 * ClientMatterConfigurationData into layout flags and a placeholder, so it must run only after
 * that property has been assigned. Shared.Instance holds the cache, the add-on lists and the
 * edit-booking flags read and written here.
 */
using Microsoft.AppCenter.Crashes;
using ELBEREN.Models;
using ELBEREN.Models.AutoAddons;
using ELBEREN.Models.Booking;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ELBEREN.ViewModels
{
    public partial class ResourceDetailViewModel : BaseViewModel
    {
        #region Public Properties
        /// <summary>
        /// Returns true when Shared.Instance.AvailableServices holds a non-empty category list for
        /// resourceId, either already cached or freshly fetched. Returns false when the fetch
        /// yields no categories or throws; the cache is left as it was in both cases.
        /// </summary>
        public async Task<bool> GetServices(string resourceId)
        {
            // IsBusy is cleared again on every exit path below, including the exception path after
            // the catch.
            IsBusy = true;
            try
            {
                Service result = new Service();

                // The cache is reused only when it exists, has at least one add-on category, and
                // was loaded for the same resource. Any miss, including a different resourceId,
                // triggers a POST with a fixed resource type id and the user's language
                // preference. The result replaces the empty Service created above.
                if (Shared.Instance.AvailableServices == null || Shared.Instance.AvailableServices.AddOnCategories == null || Shared.Instance.AvailableServices.AddOnCategories.Count() == 0 || Shared.Instance.AvailableServices.ResourceId != resourceId)
                    result = await _client.PostJsonAsync<object, ELBEREN.Models.Booking.Service>("/api/Resource/AddonsForResource", new
                    {
                        resourceId = resourceId,
                        resourceTypeId = "48075600-d350-4587-8652-a4b13e30b4d8",
                        languageId = Shared.Instance.User.LanguagePreference
                    }).ConfigureAwait(false);
                else
                {
                    // A cache hit returns at once without a network call.
                    IsBusy = false;
                    return true;
                }

                // Only a response with at least one category is cached, so an empty or null reply
                // never overwrites a good cached value.
                if (result != null && result.AddOnCategories != null && result.AddOnCategories.Count() > 0)
                {
                    Shared.Instance.AvailableServices = result;
                    IsBusy = false;
                    return true;
                }
                // Reached when the server replied but with no usable categories.
                IsBusy = false;
                return false;
            }
            catch (Exception exc)
            {
                // Errors are reported, not rethrown, so the caller only sees false.
                Crashes.TrackError(exc);
            }
            // Shared exit for the exception path, so the busy indicator is never left on.
            IsBusy = false;
            return false;
        }
        #endregion Public Properties
        #region ClientMatterGL

        ///<summary>
        /// Display Client/Matter/GLCode Lookup (If one of them is enabled for the BookingType)
        /// </summary>

        public async Task LoadClientMatterAndGLCodeLookupBasedonBookingorResourceType(string bookingType)
        {
            // Sets IsClientMatterGLcodeLoaderVisible while it works and clears it on every exit,
            // including the catch. A null or whitespace booking type returns early with nothing
            // shown. A non-GUID booking type makes new Guid throw further down; the catch then
            // hides the loader.
            try
            {
                // Shown before any await so the loader appears while the lookups below run.
                IsClientMatterGLcodeLoaderVisible = true;
                if (string.IsNullOrWhiteSpace(bookingType))
                {
                    IsClientMatterGLcodeLoaderVisible = false;
                    return;
                }
                // Filled only with the chargeback-enabled add-on types found below. If there are
                // none, an empty list and a cost of 0 are still posted with the booking type.
                List<Guid> listResourceTypeIds = new List<Guid>();
                decimal totalCost = 0;
                // The ResourceTypeInfo request is skipped entirely when neither the manual nor the
                // automatic add-on list has items.
                if ((Shared.Instance.Addons != null && Shared.Instance.Addons.Any()) || (Shared.Instance.ResourceAutoAddonsList != null && Shared.Instance.ResourceAutoAddonsList.Any()))
                {
                    ResourceTypeInfoCriteria resourceInfoCriteria = new ResourceTypeInfoCriteria()
                    {
                        IsActive = true
                    };
                    // Requests the active resource types. A null reply makes the Where below
                    // throw, and the catch handles it.
                    var chargebackResourceTypeInfo = await _client.PostJsonAsync<object, List<ResourceTypeInfo>>("/api/ResourceTypeInfo", resourceInfoCriteria).ConfigureAwait(false);

                    // Keeps only add-on types that enable code lookup, Client/Matter, or both.
                    // These are the types whose selected add-ons count toward chargeback.
                    chargebackResourceTypeInfo = chargebackResourceTypeInfo.Where(x => x.IsAddOn == true && (x.IsCodeLookupEnabled == true || x.IsClientMatterEnabled == true)).ToList();

                    if (chargebackResourceTypeInfo.Count > 0)
                    {
                        // Joins the kept type ids with commas. Each add-on's id is then tested
                        // with string Contains against this joined text rather than against a set.
                        string chargebackResourceTypeIds = string.Join(",", chargebackResourceTypeInfo.Select(x => x.ResourceTypeId).ToArray());

                        if (Shared.Instance.Addons != null && Shared.Instance.Addons.Any())
                        {
                            foreach (var addon in Shared.Instance.Addons)
                            {
                                // Manual add-ons are matched on CategoryId and contribute their
                                // Price.
                                if (chargebackResourceTypeIds.Contains(addon.CategoryId.ToString())) //Added Chargeback Addon
                                {

                                    // Each matching add-on adds its own entry, so two add-ons of
                                    // one category give two equal ids in the list.
                                    listResourceTypeIds.Add(new Guid(addon.CategoryId));
                                    totalCost += addon.Price;
                                }
                            }
                        }


                        if (Shared.Instance.ResourceAutoAddonsList != null && Shared.Instance.ResourceAutoAddonsList.Any())
                        {
                            foreach (var autoAddon in Shared.Instance.ResourceAutoAddonsList)
                            {
                                // Automatic add-ons are matched on ResourceTypeId and contribute
                                // Cost instead of Price.
                                if (chargebackResourceTypeIds.Contains(autoAddon.ResourceTypeId.ToString())) //Added Chargeback Addon
                                {

                                    listResourceTypeIds.Add(new Guid(autoAddon.ResourceTypeId));
                                    // Example: two manual add-ons priced 10 and 5 plus one
                                    // automatic add-on costing 2.5, all matching, give three ids
                                    // and a totalCost of 17.5.
                                    totalCost += autoAddon.Cost;
                                }
                            }
                        }
                    }
                }

                // bookingType is parsed here. Its earlier whitespace check does not guarantee a
                // valid GUID.
                CheckChargebackCriteria chargebackCriteria = new CheckChargebackCriteria()
                {
                    LstResourceTypeIds = listResourceTypeIds,
                    BookingTypeId = new Guid(bookingType),
                    TotalCost = totalCost
                };

                // The reply tells, separately for Client/Matter and for code lookup, whether the
                // booking type is set up for that lookup. The branches below read it.
                var resultBookingTypeLookupConfiguration = await _client.PostJsonAsync<object, ChargebackLookupConfiguration>("/api/Chargeback/CheckIfChargebackLookupsConfiguredForBookingType", chargebackCriteria).ConfigureAwait(false);

                // Both master-record loads are awaited in sequence before any visibility decision
                // is made.
                await LoadClientMatterMasterRecord();

                await LoadCodeLookupMasterRecord();

                // The first branch runs when an earlier pass has already marked this edit booking
                // as using lookups. It reloads both configurations, awaits GetChargebackDetail,
                // and leaves IsChargebackCountCheck at its previous value.
                if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking)
                {
                    ClientMatterConfigurationData = await _client.GetJsonAsync<ClientMatterConfiguration>("/api/Chargeback/GetClientMatterConfiguration").ConfigureAwait(false);
                    CodeLookupConfigurationData = await _client.GetJsonAsync<CodeLookupConfiguration>("/api/Chargeback/GetCodeLookupConfiguration").ConfigureAwait(false);
                    await GetChargebackDetail();
                }
                else if (Shared.Instance.IsEditBooking)
                {
                    // Editing a booking whose type has neither lookup configured turns both flags
                    // off, and the lookups are hidden below. A null configuration reply throws
                    // here and is caught.
                    if (Shared.Instance.IsEditBooking && !resultBookingTypeLookupConfiguration.IsBookingTypeConfiguredForClientMatter && !resultBookingTypeLookupConfiguration.IsBookingTypeConfiguredForCodeLookup)
                    {
                        IsChargebackCountCheck = false;
                        Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking = false;
                    }
                    else if (Shared.Instance.IsEditBooking)
                    {
                        // Marks the edit booking as using lookups. Later passes through this
                        // method then take the first branch above.
                        Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking = true;
                        IsChargebackCountCheck = true;
                    }
                }
                else
                {
                    // A new booking always proceeds. Whether each lookup appears then depends on
                    // the booking type configuration checked in the else branch further down.
                    IsChargebackCountCheck = true;
                }

                //to hide client matter, glcode lookup, if chargeback count = 0
                if (!IsChargebackCountCheck)
                {
                    // Hides the loader and both lookups and returns before any configuration
                    // request is made.
                    IsClientMatterGLcodeLoaderVisible = false;
                    this.IsClientMatterVisible = false;
                    this.IsCodeLookupVisible = false;
                    return;
                }

                // Editing bypasses the per-lookup booking-type flags. Both configurations are
                // fetched, and each feature's own FeatureEnabled decides whether it appears.
                if (Shared.Instance.IsEditBooking)
                {
                    if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking)
                    {
                        // Get Client/Matter Configuration
                        ClientMatterConfigurationData = await _client.GetJsonAsync<ClientMatterConfiguration>("/api/Chargeback/GetClientMatterConfiguration").ConfigureAwait(false);

                        // A disabled or missing Client/Matter configuration leaves
                        // IsClientMatterVisible at its previous value.
                        if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.FeatureEnabled)
                        {
                            this.IsClientMatterVisible = true;
                            if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking)
                            {
                                // An existing value from the booking is shown read-only with a
                                // reset option. When there is none, the field starts empty,
                                // searchable and editable. The suggestion list stays closed in
                                // both cases.
                                if (!string.IsNullOrEmpty(ClientMatterEditText))
                                {
                                    ClientMatterText = this.ClientMatterEditText;
                                    this.IsClientMatterTextSearchable = false;
                                    this.IsClientMatterResetVisible = true;
                                    this.ClientMatterEnable = false;
                                    IsClientMatterListVisible = false;
                                    IsClientMatterVisible = true;
                                }
                                else if (string.IsNullOrEmpty(this.ClientMatterEditText))
                                {
                                    this.ClientMatterText = string.Empty;
                                    this.IsClientMatterTextSearchable = true;
                                    this.IsClientMatterResetVisible = false;
                                    this.ClientMatterEnable = true;
                                    IsClientMatterListVisible = false;
                                    IsClientMatterVisible = true;
                                }
                            }

                            // ClientMatterConfigurationData is non-null here, which
                            // LoadClientMasterOnSearchConfiguration depends on.
                            this.ClientMatterFeatureLabel = ClientMatterConfigurationData.FeatureLabel;
                            LoadClientMasterOnSearchConfiguration();
                        }

                        // Get Code Lookup Configuration
                        CodeLookupConfigurationData = await _client.GetJsonAsync<CodeLookupConfiguration>("/api/Chargeback/GetCodeLookupConfiguration").ConfigureAwait(false);

                        // The same rules as for Client/Matter, applied to code lookup with its own
                        // edit text and configuration.
                        if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.FeatureEnabled)
                        {
                            this.IsCodeLookupVisible = true;
                            if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking)
                            {
                                // A non-empty CodeLookupEditText locks the field to that value; an
                                // empty one makes it searchable.
                                if (!string.IsNullOrEmpty(CodeLookupEditText))
                                {
                                    CodeLookupText = this.CodeLookupEditText;
                                    this.IsCodeLookupTextSearchable = false;
                                    this.IsCodeLookupResetVisible = true;
                                    this.CodeLookupEnable = false;
                                    IsCodeLookupListVisible = false;
                                    IsCodeLookupVisible = true;
                                }
                                else if (string.IsNullOrEmpty(this.CodeLookupEditText))
                                {
                                    this.CodeLookupText = string.Empty;
                                    this.IsCodeLookupTextSearchable = true;
                                    this.IsCodeLookupResetVisible = false;
                                    this.CodeLookupEnable = true;
                                    IsCodeLookupListVisible = false;
                                    IsCodeLookupVisible = true;
                                }
                            }
                            // Label and search setup run only when code lookup is enabled, after
                            // the edit-state properties above.
                            this.CodeLookupFeatureLabel = CodeLookupConfigurationData.FeatureLabel;
                            LoadCodeLookupMasterOnSearchConfiguration();
                        }
                    }
                }
                else
                {
                    // For a new booking, each lookup is fetched only if the booking type reply
                    // enables it. The null check keeps a missing reply from showing either lookup.
                    if (resultBookingTypeLookupConfiguration != null && resultBookingTypeLookupConfiguration.IsBookingTypeConfiguredForClientMatter)
                    {
                        // Get Client/Matter Configuration
                        ClientMatterConfigurationData = await _client.GetJsonAsync<ClientMatterConfiguration>("/api/Chargeback/GetClientMatterConfiguration").ConfigureAwait(false);

                        // Same visibility and edit-state rules as in the edit branch. The inner
                        // edit-booking check still decides between the locked and searchable
                        // states.
                        if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.FeatureEnabled)
                        {
                            this.IsClientMatterVisible = true;
                            if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking)
                            {
                                if (!string.IsNullOrEmpty(ClientMatterEditText))
                                {
                                    ClientMatterText = this.ClientMatterEditText;
                                    this.IsClientMatterTextSearchable = false;
                                    this.IsClientMatterResetVisible = true;
                                    this.ClientMatterEnable = false;
                                    IsClientMatterListVisible = false;
                                    IsClientMatterVisible = true;
                                }
                                else if (string.IsNullOrEmpty(this.ClientMatterEditText))
                                {
                                    this.ClientMatterText = string.Empty;
                                    this.IsClientMatterTextSearchable = true;
                                    this.IsClientMatterResetVisible = false;
                                    this.ClientMatterEnable = true;
                                    IsClientMatterListVisible = false;
                                    IsClientMatterVisible = true;
                                }
                            }

                            // Applies the label and search layout only after the configuration has
                            // been assigned.
                            this.ClientMatterFeatureLabel = ClientMatterConfigurationData.FeatureLabel;
                            LoadClientMasterOnSearchConfiguration();
                        }
                    }
                    // Checked separately from Client/Matter, so either, both or neither lookup can
                    // appear.
                    if (resultBookingTypeLookupConfiguration != null && resultBookingTypeLookupConfiguration.IsBookingTypeConfiguredForCodeLookup)
                    {
                        // Get Code Lookup Configuration
                        CodeLookupConfigurationData = await _client.GetJsonAsync<CodeLookupConfiguration>("/api/Chargeback/GetCodeLookupConfiguration").ConfigureAwait(false);

                        // A disabled or missing code lookup configuration leaves the field's
                        // visibility unchanged.
                        if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.FeatureEnabled)
                        {
                            this.IsCodeLookupVisible = true;
                            if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking)
                            {
                                if (!string.IsNullOrEmpty(CodeLookupEditText))
                                {
                                    CodeLookupText = this.CodeLookupEditText;
                                    this.IsCodeLookupTextSearchable = false;
                                    this.IsCodeLookupResetVisible = true;
                                    this.CodeLookupEnable = false;
                                    IsCodeLookupListVisible = false;
                                    IsCodeLookupVisible = true;
                                }
                                else if (string.IsNullOrEmpty(this.CodeLookupEditText))
                                {
                                    this.CodeLookupText = string.Empty;
                                    this.IsCodeLookupTextSearchable = true;
                                    this.IsCodeLookupResetVisible = false;
                                    this.CodeLookupEnable = true;
                                    IsCodeLookupListVisible = false;
                                    IsCodeLookupVisible = true;
                                }
                            }
                            // Label and search setup run only when code lookup is enabled.
                            this.CodeLookupFeatureLabel = CodeLookupConfigurationData.FeatureLabel;
                            LoadCodeLookupMasterOnSearchConfiguration();
                        }
                    }
                }

                // Queued to the UI thread because the awaits above use ConfigureAwait(false). Both
                // suggestion lists end up closed after any successful run.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsClientMatterListVisible = false;
                    IsCodeLookupListVisible = false;
                });

                // Reached only on paths that did not return early.
                IsClientMatterGLcodeLoaderVisible = false;
            }
            catch (Exception e)
            {
                // The loader is hidden first so a failed lookup never leaves it spinning.
                IsClientMatterGLcodeLoaderVisible = false;
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Chooses which combined or single search columns the Client/Matter field shows, and its
        /// placeholder, from five booleans. Branches are tested in order and the first match wins.
        /// If none matches, every flag and the placeholder keep their previous values; for example,
        /// all five flags false, or three of the four client/matter flags true together with the
        /// spare field. A null ClientMatterConfigurationData makes the initializer throw, and the
        /// error is tracked.
        /// </summary>
        private void LoadClientMasterOnSearchConfiguration()
        {
            try
            {
                // Copies only the five search flags into a fresh object so the reflection below
                // counts these values.
                var clientMatterConfig = new ClientMatterConfiguration()
                {
                    IsClientNoVisibleOnSearch = ClientMatterConfigurationData.IsClientNoVisibleOnSearch,
                    IsClientNameVisibleOnSearch = ClientMatterConfigurationData.IsClientNameVisibleOnSearch,
                    IsMatterNoVisibleOnSearch = ClientMatterConfigurationData.IsMatterNoVisibleOnSearch,
                    IsMatterNameVisibleOnSearch = ClientMatterConfigurationData.IsMatterNameVisibleOnSearch,
                    IsSpareFieldVisibleOnSearch = ClientMatterConfigurationData.IsSpareFieldVisibleOnSearch
                };

                // Collects the names of bool properties on the copy whose value is true. Example:
                // client number, matter number and spare field true gives a count of 3.
                var truePropertyNames = clientMatterConfig.GetType().GetProperties()
                    .Where(p => p.PropertyType == typeof(bool))
                    .Where(p => (bool)p.GetValue(clientMatterConfig))
                    .Where(p => (bool)p.GetValue(clientMatterConfig))
                    .Where(p => (bool)p.GetValue(clientMatterConfig))
                    .Where(p => (bool)p.GetValue(clientMatterConfig))
                    .Where(p => (bool)p.GetValue(clientMatterConfig))
                    .Select(p => p.Name)
                    .ToList();

                // All five columns on selects the five-part layout, which takes precedence over
                // every other branch.
                if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNoVisibleOnSearch && ClientMatterConfigurationData.IsClientNameVisibleOnSearch &&
                    ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && ClientMatterConfigurationData.IsMatterNameVisibleOnSearch &&
                    ClientMatterConfigurationData.IsSpareFieldVisibleOnSearch)
                {
                    this.IsClientNoNameandMatterNoNameSpareField = true;
                    this.IsClientNoNameandMatterNoName = false;
                    this.IsClientNoandNameVisible = false;
                    this.IsMatterNoandNameVisible = false;
                    this.IsClientNoandMatterNoVisible = false;
                    this.IsClientNameandMatterNameVisible = false;
                    this.IsClientNoandMatterNameVisible = false;
                    this.IsMatterNoandClientNameVisible = false;
                    this.IsClientNoVisible = false;
                    this.IsClientNameVisible = false;
                    this.IsMatterNoVisible = false;
                    this.IsMatterNameVisible = false;

                    ClientMatterPlaceHolderText = "Client or Matter Name/Number";

                }
                else if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNoVisibleOnSearch && ClientMatterConfigurationData.IsClientNameVisibleOnSearch &&
                   ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && ClientMatterConfigurationData.IsMatterNameVisibleOnSearch &&
                   !ClientMatterConfigurationData.IsSpareFieldVisibleOnSearch)
                {
                    // The four client and matter columns with the spare field off select the
                    // four-part layout.
                    this.IsClientNoNameandMatterNoNameSpareField = false;
                    this.IsClientNoNameandMatterNoName = true;
                    this.IsClientNoandNameVisible = false;
                    this.IsMatterNoandNameVisible = false;
                    this.IsClientNoandMatterNoVisible = false;
                    this.IsClientNameandMatterNameVisible = false;
                    this.IsClientNoandMatterNameVisible = false;
                    this.IsMatterNoandClientNameVisible = false;
                    this.IsClientNoVisible = false;
                    this.IsClientNameVisible = false;
                    this.IsMatterNoVisible = false;
                    this.IsMatterNameVisible = false;

                    ClientMatterPlaceHolderText = "Client or Matter Name/Number";

                }

                else if (truePropertyNames != null && truePropertyNames.Count == 3)
                {
                    // Tested before the single and pair branches, so any three enabled flags,
                    // spare field included, end here rather than in a pair layout. Only
                    // IsAnyThreeColumnField is set true in this branch.
                    this.IsAnyThreeColumnField = true;
                    this.IsClientNoNameandMatterNoNameSpareField = false;
                    this.IsClientNoNameandMatterNoName = false;
                    this.IsClientNoandNameVisible = false;
                    this.IsMatterNoandNameVisible = false;
                    this.IsClientNoandMatterNoVisible = false;
                    this.IsClientNameandMatterNameVisible = false;
                    this.IsClientNoandMatterNameVisible = false;
                    this.IsMatterNoandClientNameVisible = false;
                    this.IsClientNoVisible = false;
                    this.IsClientNameVisible = false;
                    this.IsMatterNoVisible = false;
                    this.IsMatterNameVisible = false;

                    // The number-only placeholder is used only when client and matter numbers are
                    // on and both names are off. Example: client number, matter number and spare
                    // field gives "Client or Matter Number". Client number, client name and matter
                    // number gives the Name/Number text.
                    if (ClientMatterConfigurationData.IsClientNoVisibleOnSearch && !ClientMatterConfigurationData.IsClientNameVisibleOnSearch && ClientMatterConfigurationData.IsMatterNoVisibleOnSearch
                        && !ClientMatterConfigurationData.IsMatterNameVisibleOnSearch)
                    {
                        ClientMatterPlaceHolderText = "Client or Matter Number";
                    }
                    else
                    {
                        ClientMatterPlaceHolderText = "Client or Matter Name/Number";
                    }

                }
                else if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNoVisibleOnSearch && !ClientMatterConfigurationData.IsClientNameVisibleOnSearch &&
                  !ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && !ClientMatterConfigurationData.IsMatterNameVisibleOnSearch)
                {
                    // Client number alone, of the four client and matter flags; the spare field is
                    // not checked in this or the later branches.
                    // IsClientNoNameandMatterNoNameSpareField is not assigned here.
                    this.IsClientNoNameandMatterNoName = false;
                    this.IsClientNoandNameVisible = false;
                    this.IsMatterNoandNameVisible = false;
                    this.IsClientNoandMatterNoVisible = false;
                    this.IsClientNameandMatterNameVisible = false;
                    this.IsClientNoandMatterNameVisible = false;
                    this.IsMatterNoandClientNameVisible = false;
                    this.IsClientNoVisible = true;
                    this.IsClientNameVisible = false;
                    this.IsMatterNoVisible = false;
                    this.IsMatterNameVisible = false;

                    ClientMatterPlaceHolderText = "Client Number";
                }
                else if (ClientMatterConfigurationData != null && !ClientMatterConfigurationData.IsClientNoVisibleOnSearch && ClientMatterConfigurationData.IsClientNameVisibleOnSearch &&
                !ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && !ClientMatterConfigurationData.IsMatterNameVisibleOnSearch)
                {
                    // Client name alone selects the single client-name column.
                    this.IsClientNoNameandMatterNoName = false;
                    this.IsClientNoandNameVisible = false;
                    this.IsMatterNoandNameVisible = false;
                    this.IsClientNoandMatterNoVisible = false;
                    this.IsClientNameandMatterNameVisible = false;
                    this.IsClientNoandMatterNameVisible = false;
                    this.IsMatterNoandClientNameVisible = false;
                    this.IsClientNoVisible = false;
                    this.IsClientNameVisible = true;
                    this.IsMatterNoVisible = false;
                    this.IsMatterNameVisible = false;

                    ClientMatterPlaceHolderText = "Client Name";
                }
                else if (ClientMatterConfigurationData != null && !ClientMatterConfigurationData.IsClientNoVisibleOnSearch && !ClientMatterConfigurationData.IsClientNameVisibleOnSearch &&
                 ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && !ClientMatterConfigurationData.IsMatterNameVisibleOnSearch)
                {
                    // Matter number alone selects the single matter-number column.
                    this.IsClientNoNameandMatterNoName = false;
                    this.IsClientNoandNameVisible = false;
                    this.IsMatterNoandNameVisible = false;
                    this.IsClientNoandMatterNoVisible = false;
                    this.IsClientNameandMatterNameVisible = false;
                    this.IsClientNoandMatterNameVisible = false;
                    this.IsMatterNoandClientNameVisible = false;
                    this.IsClientNoVisible = false;
                    this.IsClientNameVisible = false;
                    this.IsMatterNoVisible = true;
                    this.IsMatterNameVisible = false;

                    ClientMatterPlaceHolderText = "Matter Number";
                }
                else if (ClientMatterConfigurationData != null && !ClientMatterConfigurationData.IsClientNoVisibleOnSearch && !ClientMatterConfigurationData.IsClientNameVisibleOnSearch &&
                !ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && ClientMatterConfigurationData.IsMatterNameVisibleOnSearch)
                {
                    // Matter name alone selects the single matter-name column.
                    this.IsClientNoNameandMatterNoName = false;
                    this.IsClientNoandNameVisible = false;
                    this.IsMatterNoandNameVisible = false;
                    this.IsClientNoandMatterNoVisible = false;
                    this.IsClientNameandMatterNameVisible = false;
                    this.IsClientNoandMatterNameVisible = false;
                    this.IsMatterNoandClientNameVisible = false;
                    this.IsClientNoVisible = false;
                    this.IsClientNameVisible = false;
                    this.IsMatterNoVisible = false;
                    this.IsMatterNameVisible = true;

                    ClientMatterPlaceHolderText = "Matter Name";
                }
                else if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNoVisibleOnSearch && ClientMatterConfigurationData.IsClientNameVisibleOnSearch &&
                !ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && !ClientMatterConfigurationData.IsMatterNameVisibleOnSearch)
                {
                    // Client number and client name, with both matter flags off, use the combined
                    // client layout.
                    this.IsClientNoNameandMatterNoName = false;
                    this.IsClientNoandNameVisible = true;
                    this.IsMatterNoandNameVisible = false;
                    this.IsClientNoandMatterNoVisible = false;
                    this.IsClientNameandMatterNameVisible = false;
                    this.IsClientNoandMatterNameVisible = false;
                    this.IsMatterNoandClientNameVisible = false;
                    this.IsClientNoVisible = false;
                    this.IsClientNameVisible = false;
                    this.IsMatterNoVisible = false;
                    this.IsMatterNameVisible = false;

                    ClientMatterPlaceHolderText = "Client or Matter Name/Number";
                }
                else if (ClientMatterConfigurationData != null && !ClientMatterConfigurationData.IsClientNoVisibleOnSearch && !ClientMatterConfigurationData.IsClientNameVisibleOnSearch &&
                ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && ClientMatterConfigurationData.IsMatterNameVisibleOnSearch)
                {
                    // Matter number and matter name, with both client flags off, use the combined
                    // matter layout.
                    this.IsClientNoNameandMatterNoName = false;
                    this.IsClientNoandNameVisible = false;
                    this.IsMatterNoandNameVisible = true;
                    this.IsClientNoandMatterNoVisible = false;
                    this.IsClientNameandMatterNameVisible = false;
                    this.IsClientNoandMatterNameVisible = false;
                    this.IsMatterNoandClientNameVisible = false;
                    this.IsClientNoVisible = false;
                    this.IsClientNameVisible = false;
                    this.IsMatterNoVisible = false;
                    this.IsMatterNameVisible = false;

                    ClientMatterPlaceHolderText = "Client or Matter Name/Number";
                }
                else if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNoVisibleOnSearch && !ClientMatterConfigurationData.IsClientNameVisibleOnSearch &&
                ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && !ClientMatterConfigurationData.IsMatterNameVisibleOnSearch)
                {
                    // Both numbers without names is the only pair given the number-only
                    // placeholder.
                    this.IsClientNoNameandMatterNoName = false;
                    this.IsClientNoandNameVisible = false;
                    this.IsMatterNoandNameVisible = false;
                    this.IsClientNoandMatterNoVisible = true;
                    this.IsClientNameandMatterNameVisible = false;
                    this.IsClientNoandMatterNameVisible = false;
                    this.IsMatterNoandClientNameVisible = false;
                    this.IsClientNoVisible = false;
                    this.IsClientNameVisible = false;
                    this.IsMatterNoVisible = false;
                    this.IsMatterNameVisible = false;

                    ClientMatterPlaceHolderText = "Client or Matter Number";
                }
                else if (ClientMatterConfigurationData != null && !ClientMatterConfigurationData.IsClientNoVisibleOnSearch && ClientMatterConfigurationData.IsClientNameVisibleOnSearch &&
                !ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && ClientMatterConfigurationData.IsMatterNameVisibleOnSearch)
                {
                    // Both names without numbers is the only pair given the name-only placeholder.
                    this.IsClientNoNameandMatterNoName = false;
                    this.IsClientNoandNameVisible = false;
                    this.IsMatterNoandNameVisible = false;
                    this.IsClientNoandMatterNoVisible = false;
                    this.IsClientNameandMatterNameVisible = true;
                    this.IsClientNoandMatterNameVisible = false;
                    this.IsMatterNoandClientNameVisible = false;
                    this.IsClientNoVisible = false;
                    this.IsClientNameVisible = false;
                    this.IsMatterNoVisible = false;
                    this.IsMatterNameVisible = false;

                    ClientMatterPlaceHolderText = "Client or Matter Name";
                }
                else if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNoVisibleOnSearch && !ClientMatterConfigurationData.IsClientNameVisibleOnSearch &&
                !ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && ClientMatterConfigurationData.IsMatterNameVisibleOnSearch)
                {
                    // Client number with matter name uses its own mixed layout and the general
                    // placeholder.
                    this.IsClientNoNameandMatterNoName = false;
                    this.IsClientNoandNameVisible = false;
                    this.IsMatterNoandNameVisible = false;
                    this.IsClientNoandMatterNoVisible = false;
                    this.IsClientNameandMatterNameVisible = false;
                    this.IsClientNoandMatterNameVisible = true;
                    this.IsMatterNoandClientNameVisible = false;
                    this.IsClientNoVisible = false;
                    this.IsClientNameVisible = false;
                    this.IsMatterNoVisible = false;
                    this.IsMatterNameVisible = false;

                    ClientMatterPlaceHolderText = "Client or Matter Name/Number";
                }
                else if (ClientMatterConfigurationData != null && !ClientMatterConfigurationData.IsClientNoVisibleOnSearch && ClientMatterConfigurationData.IsClientNameVisibleOnSearch &&
               ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && !ClientMatterConfigurationData.IsMatterNameVisibleOnSearch)
                {
                    // Client name with matter number is the last pair tested. Any other
                    // combination falls through and changes nothing.
                    this.IsClientNoNameandMatterNoName = false;
                    this.IsClientNoandNameVisible = false;
                    this.IsMatterNoandNameVisible = false;
                    this.IsClientNoandMatterNoVisible = false;
                    this.IsClientNameandMatterNameVisible = false;
                    this.IsClientNoandMatterNameVisible = false;
                    this.IsMatterNoandClientNameVisible = true;
                    this.IsClientNoVisible = false;
                    this.IsClientNameVisible = false;
                    this.IsMatterNoVisible = false;
                    this.IsMatterNameVisible = false;

                    ClientMatterPlaceHolderText = "Client or Matter Name/Number";
                }


            }
            catch (Exception e)
            {
                // Reflection or a null configuration error is reported here and not rethrown to
                // LoadClientMatterAndGLCodeLookupBasedonBookingorResourceType.
                Crashes.TrackError(e);
            }
        }

        #endregion
    }
}
