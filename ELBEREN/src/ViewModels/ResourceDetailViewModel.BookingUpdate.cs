/*
 * Provides the booking-edit operations of the resource detail screen: it loads business-rule
 * settings and chargeback configuration, turns the add-on selection held in Shared.Instance into a
 * service-item change list that is posted to /api/Booking/UpdateServiceItem, and works out which
 * automatic add-ons apply to a resource. Much of the state lives in the Shared.Instance singleton
 * (search criteria, selected add-ons, booking ids, user, time zone), which these methods both read
 * and overwrite. ConfigurationEnableCheck must load both chargeback configurations before
 * GetChargebackDetail runs, because that method reads them to build the display text.
 * CheckAndGetResourceAutoAddons clears the shared automatic add-on state and then calls
 * GetResourceAutoAddons only when the server reports that the resource has such add-ons. Most
 * methods catch exceptions, report them to App Center Crashes and return a default instead of
 * throwing; ConfigurationEnableCheck and GetChargebackDetail do not catch.
 */
using Microsoft.AppCenter.Crashes;
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Models.AutoAddons;
using ELBEREN.Models.Booking;
using ELBEREN.Utilities;
using ELBEREN.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using ClientMatter = ELBEREN.Models.ClientMatter;

namespace ELBEREN.ViewModels
{
    public partial class ResourceDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Asks the BRE settings endpoint for three cancellation and past-booking controls of a
        /// property, stores the whole response in Shared.Instance.CancellationBRESettings, and
        /// returns the "rbtnGrpAllowPastBooking" value converted to a bool. It returns false when
        /// the response is null or the call throws.
        /// </summary>
        public async Task<bool> GetCancellationSettings(string propertyId)
        {
            IsBusy = true;
            bool IsCanceldsetting = false;
            try
            {
                var requestJson = new { PropertyId = propertyId, ControlId = "rbtnGrpAllowPastBooking" };
                // ControlIds lists every setting to fetch in one request, so all three controls
                // arrive together and can be cached as one list.
                List<Setting> response = await _client.PostJsonAsync<object, List<Setting>>("/api/BreSettings",
                    new { PropertyId = propertyId, ControlIds = new List<string>() { "rbtnGrpAllowBookingCancellation", "rbtnGrpAllowPastBooking", "txtAllowBookingCancellationBefore" } }).ConfigureAwait(false);

                if (response != null)
                {
                        // The full list is kept, not only the value returned here, so the other
                        // two cancellation controls stay available through Shared.Instance.
                        Shared.Instance.CancellationBRESettings = response;
                    IsBusy = false;
                        IsCanceldsetting = Convert.ToBoolean(response.FirstOrDefault(s => s.ControlId == "rbtnGrpAllowPastBooking").Value);
                }
            }

            catch (Exception ex)
            {
                // Any failure, including a conversion error, is logged and the method falls
                // through to return false.
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            return IsCanceldsetting;
        }

        /// <summary>
        /// Runs the available-resource search with the shared criteria, after loading BRE settings,
        /// and returns the entry for the floor plan's resource. If no resource matches, or the
        /// search fails, the list is empty and null is returned.
        /// </summary>
        public async Task<Resource> SetSearchCriteria()
        {
            List<Resource> selectedResource= new List<Resource>() ;

            try
            {
                // AvailableViewModel comes from the service locator, and its SearchCriteria is
                // overwritten with the shared criteria before the search runs.
                var _viewModel = (AvailableViewModel)CommonServiceLocator.ServiceLocator.Current.GetInstance<AvailableViewModel>();
                _viewModel.SearchCriteria = Shared.Instance.SearchCriteria;
                // BRE settings for the shared property are loaded first, so the availability
                // search runs with that property's settings.
                await GetBRESettings();
                 await _viewModel.GetAvailableResource(false);
               
                List<Resource> availableResources = _viewModel.AvailableResources;
                if (availableResources != null && availableResources.Count > 0)
                {
                    // Keeps only the entries whose ResourceId equals the floor plan resource; if
                    // several match, the first one is returned below.
                    selectedResource = availableResources.Where(x => x.ResourceId == Shared.Instance.FloorPlanToMobile.ResourceId).ToList();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // An empty list gives null through FirstOrDefault, which covers both "no match" and
            // "search failed".
            return  selectedResource.FirstOrDefault();
        }

        /// <summary>
        /// Points the SearchViewModel from the service locator at the property in the shared search
        /// criteria and lets it load that property's BRE settings. It returns true on every path,
        /// and failures are only logged.
        /// </summary>
        public async Task<bool> GetBRESettings()
        {
            try
            {
                var searchViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<SearchViewModel>();
                searchViewModel.SelectedPropertyId = Shared.Instance.SearchCriteria.PropertyId;
                // SelectedPropertyId must be set before this call, because the setting above is
                // the only property id this method passes on.
                await searchViewModel.GetBRESettings();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return true;
        }

        /// <summary>
        /// Returns the SpaceType of the first resource type of the property whose ResourceTypeId
        /// matches, or an empty string when nothing matches or the lookup throws.
        /// </summary>
        public async Task<string> GetSpaceTypeId(string PropertyId,string ResourceTypeId)
        {
            string spaceTypeId = "";
            List<ResourceType> resourceTypes;
            try
            {
                var searchViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<SearchViewModel>();
                searchViewModel.SelectedPropertyId = Shared.Instance.SearchCriteria.PropertyId;
                // The list is requested for the PropertyId argument, even though
                // SelectedPropertyId is set from the shared criteria.
                resourceTypes = await searchViewModel.GetResourceTypes(PropertyId);

                if (resourceTypes.Count > 0)
                {
                    // Example: types with ids T1 and T2 and ResourceTypeId "T2" narrow to [T2],
                    // and its SpaceType is returned. An unknown id leaves an empty list, and the
                    // second check below keeps the empty string.
                    resourceTypes = resourceTypes.Where(r => r.ResourceTypeId == ResourceTypeId).ToList();
                }
                if (resourceTypes.Count > 0)
                {
                    spaceTypeId = resourceTypes[0].SpaceType;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return spaceTypeId;
        }

        /// <summary>
        /// Compares the add-ons stored on the booking (_resourceItem.AddOns) with the current
        /// selection in Shared.Instance.Addons and posts one change list of updates, cancellations
        /// and additions for _resourceItem.BookingId. It returns true only when the server confirms
        /// a processed booking, and then stores that booking in Booking.
        /// </summary>
        public async Task<bool> UpdateServices(ResourceItem _resourceItem)
        {
            IsBusy = true;
            bool _resourcebooked = false;
            try
            {
                ArrayList _serviceItems = new ArrayList();
                List<ResourceAddon> _updatedAddons = new List<ResourceAddon>();
                List<AddOn> _removeAddons = new List<AddOn>();

                // Quantity changes and removals can be found only when both lists exist; the null
                // case for the shared list is handled separately below.
                if (Shared.Instance.Addons != null && _resourceItem.AddOns != null)
                {
                    foreach (ResourceAddon _item in Shared.Instance.Addons)
                    {
                        foreach (AddOn _service in _resourceItem.AddOns)
                        {
                            // An update is emitted only for an item present in both lists, matched
                            // by booking item id, whose quantity differs; unchanged items send
                            // nothing.
                            if (_item.BookingitemId == _service.BookingItemId && _item.Quantity != _service.ResourceQuantity)
                            {
                                UpdateServiceItems _serviceItem = new UpdateServiceItems();
                                _serviceItem.BookingItemId = _item.BookingitemId;
                                _serviceItem.ResourceQuantity = _item.Quantity;
                                _serviceItems.Add(_serviceItem);
                            }
                        }
                    }
                    // A booking add-on whose id no longer appears in the shared selection is
                    // treated as removed. Example: booking items A and B with a selection of only
                    // A marks B for cancellation.
                    _removeAddons = _resourceItem.AddOns.Where(x => !Shared.Instance.Addons.Select(n => n.BookingitemId).Contains(x.BookingItemId)).ToList();
                }

                // With no shared selection at all, every saved add-on that has a booking item id
                // is cancelled.
                if (Shared.Instance.Addons == null && _resourceItem.AddOns != null)
                {
                    _removeAddons = _resourceItem.AddOns.Where(x => !string.IsNullOrEmpty(x.BookingItemId)).ToList();
                }

                if (Shared.Instance.Addons != null)
                {
                    // Selected add-ons that have no booking item id yet are new and are added
                    // below; here only a null id counts as new.
                    _updatedAddons = Shared.Instance.Addons.Where(x => x.BookingitemId == null).ToList();
                }

                // Removals are sent as RemoveServiceItems with IsCancelled set, and are appended
                // after the quantity updates in the same list.
                foreach (RemoveServiceItems _serviceItem in _removeAddons.Select(addon => new RemoveServiceItems() { BookingItemId = addon.BookingItemId, IsCancelled = true }))
                {
                    _serviceItems.Add(_serviceItem);
                }

                // Each new add-on gets a fresh GUID as its booking item id and is attached to the
                // shared resource booking item as its parent. Its four local times are converted
                // to UTC with the user's time zone through the platform IDeviceInfoService.
                foreach (AddServiceItems _serviceItem in _updatedAddons.Select(addon => new AddServiceItems()
                {
                    BookingItemId = Guid.NewGuid().ToString(),
                    ParentBookingItemId = Shared.Instance.ResourceBookingItemId,
                    ResourceQuantity = addon.Quantity,
                    Price = addon.Price,
                    StartTimeUTC =
                        DependencyService.Get<IDeviceInfoService>()
                            .ConvertUserSpecificDateToUTC(addon.StartDateTime, Shared.Instance.UserSpecificTimeZoneInfo),
                    FinishTimeUTC =
                        DependencyService.Get<IDeviceInfoService>()
                            .ConvertUserSpecificDateToUTC(addon.EndDateTime, Shared.Instance.UserSpecificTimeZoneInfo),
                    StartWithSetUpTimeUTC =
                        DependencyService.Get<IDeviceInfoService>()
                            .ConvertUserSpecificDateToUTC(addon.StartWithSetUpDateTime, Shared.Instance.UserSpecificTimeZoneInfo),
                    FinishWithBreakDownTimeUTC =
                        DependencyService.Get<IDeviceInfoService>()
                            .ConvertUserSpecificDateToUTC(addon.FinishWithBreakDownDateTime, Shared.Instance.UserSpecificTimeZoneInfo),
                    ResourceId = addon.AddOnId
                }))
                {
                    _serviceItems.Add(_serviceItem);
                }

                // One request carries the mixed update, remove and add items, because ServiceItems
                // is an untyped ArrayList that holds all three kinds.
                UpdateServiceItem _updateServiceItem = new UpdateServiceItem()
                {
                    BookingId = _resourceItem.BookingId,
                    UserId = Shared.Instance.User.AppUserId,
                    UITypeId = "48075600-d350-4587-8652-a4b13e30b4d8",
                    ServiceItems = _serviceItems
                };

                // ConfigureAwait(false) means the rest of the method may run off the UI thread,
                // including the IsBusy and Booking assignments.
                Booking _booking = await _client.PostJsonAsync<object, Booking>(
                    "/api/Booking/UpdateServiceItem",
                    _updateServiceItem).ConfigureAwait(false);

                // IsBusy is cleared before the result checks, so it is already false on the
                // early-return success path.
                IsBusy = false;

                // Success needs all three: a response, a non-blank ReferenceNumber and
                // WasBookingProcessed. A response missing any of them returns false without being
                // reported.
                if (_booking != null && !String.IsNullOrWhiteSpace(_booking.ReferenceNumber) && _booking.WasBookingProcessed)
                {
                    Booking = _booking;
                    _resourcebooked = true;
                    return _resourcebooked;
                }
                if (_booking == null)
                {
                    // Only a completely null response is reported to the server as a booking API
                    // error.
                    await _client.PostExceptionAsync<bool>("Booking returned null response", "Booking API Error", "").ConfigureAwait(false);
                }
                _resourcebooked = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            return _resourcebooked;
        }


        /// <summary>
        /// Builds the same update, cancel and add change list as UpdateServices, but for
        /// Shared.Instance.SelectedResourceBookingId, and also sends the booking title, notes and,
        /// when editable, chargebacks. A null _resourceItem is allowed here, in which case only
        /// additions from the shared selection are sent.
        /// </summary>
        public async Task<bool> UpdateBooking(ResourceItem _resourceItem)
        {
            IsBusy = true;
            bool _resourcebooked = false;
            try
            {
                List<BookingChargeback> _chargebacks= new List<BookingChargeback>();
                ArrayList _serviceItems = new ArrayList();
                List<ResourceAddon> _updatedAddons = new List<ResourceAddon>();
                List<AddOn> _removeAddons = new List<AddOn>();

                // The extra null check on _resourceItem lets this path run without a loaded
                // resource item; the comparison and removal steps are then skipped.
                if (Shared.Instance.Addons != null && _resourceItem != null && _resourceItem.AddOns != null)
                {
                    foreach (ResourceAddon _item in Shared.Instance.Addons)
                    {
                        foreach (AddOn _service in _resourceItem.AddOns)
                        {
                            if (_item.BookingitemId == _service.BookingItemId && _item.Quantity != _service.ResourceQuantity)
                            {
                                UpdateServiceItems _serviceItem = new UpdateServiceItems();
                                _serviceItem.BookingItemId = _item.BookingitemId;
                                _serviceItem.ResourceQuantity = _item.Quantity;
                                _serviceItems.Add(_serviceItem);
                            }
                        }
                    }
                    _removeAddons = _resourceItem.AddOns.Where(x => !Shared.Instance.Addons.Select(n => n.BookingitemId).Contains(x.BookingItemId)).ToList();
                }

                if (Shared.Instance.Addons == null && _resourceItem != null && _resourceItem.AddOns != null)
                {
                    _removeAddons = _resourceItem.AddOns.Where(x => !string.IsNullOrEmpty(x.BookingItemId)).ToList();
                }

                if (Shared.Instance.Addons != null)
                {
                    // Here an add-on counts as new when its booking item id is null or empty, not
                    // only null.
                    _updatedAddons = Shared.Instance.Addons.Where(x =>  string.IsNullOrEmpty(x.BookingitemId)).ToList();
                }

                foreach (RemoveServiceItems _serviceItem in _removeAddons.Select(addon => new RemoveServiceItems() { BookingItemId = addon.BookingItemId, IsCancelled = true }))
                {
                    _serviceItems.Add(_serviceItem);
                }

                foreach (AddServiceItems _serviceItem in _updatedAddons.Select(addon => new AddServiceItems()
                {
                    BookingItemId = Guid.NewGuid().ToString(),
                    ParentBookingItemId = Shared.Instance.ResourceBookingItemId,
                    ResourceQuantity = addon.Quantity,
                    Price = addon.Price,
                    StartTimeUTC =
                        DependencyService.Get<IDeviceInfoService>()
                            .ConvertUserSpecificDateToUTC(addon.StartDateTime, Shared.Instance.UserSpecificTimeZoneInfo),
                    FinishTimeUTC =
                        DependencyService.Get<IDeviceInfoService>()
                            .ConvertUserSpecificDateToUTC(addon.EndDateTime, Shared.Instance.UserSpecificTimeZoneInfo),
                    StartWithSetUpTimeUTC =
                        DependencyService.Get<IDeviceInfoService>()
                            .ConvertUserSpecificDateToUTC(addon.StartWithSetUpDateTime, Shared.Instance.UserSpecificTimeZoneInfo),
                    FinishWithBreakDownTimeUTC =
                        DependencyService.Get<IDeviceInfoService>()
                            .ConvertUserSpecificDateToUTC(addon.FinishWithBreakDownDateTime, Shared.Instance.UserSpecificTimeZoneInfo),
                    ResourceId = addon.AddOnId
                }))
                {
                    _serviceItems.Add(_serviceItem);
                }

                // Chargebacks are copied only when the client-matter or code-lookup section is
                // both visible and editable and at least one chargeback was loaded.
                if (IsClientMatterVisible|| IsCodeLookupVisible)
                {
                    if (IsClientMatterEditable || IsCodeLookupEditable)
                    {
                        if (BookingChargebacks.Count > 0)
                        {
                            foreach(BookingChargeback bookingChargeback in BookingChargebacks)
                            {
                                _chargebacks.Add(bookingChargeback);
                            }
                        }
                    }
                }

                // Chargebacks is sent as null when neither section is editable, and as a possibly
                // empty list otherwise. Title and Notes are always taken from BookingTitle and
                // BookingNotes.
                UpdateServiceItem _updateServiceItem = new UpdateServiceItem()
                {
                    BookingId = Shared.Instance.SelectedResourceBookingId,
                    UserId = Shared.Instance.User.AppUserId,
                    UITypeId = "48075600-d350-4587-8652-a4b13e30b4d8",
                    ServiceItems = _serviceItems,
                    Title = BookingTitle,
                    Notes= BookingNotes,
                    Chargebacks = IsClientMatterEditable || IsCodeLookupEditable? _chargebacks : null
                };

                Booking _booking = await _client.PostJsonAsync<object, Booking>(
                    "/api/Booking/UpdateServiceItem",
                    _updateServiceItem).ConfigureAwait(false);

                IsBusy = false;

                if (_booking != null && !String.IsNullOrWhiteSpace(_booking.ReferenceNumber) && _booking.WasBookingProcessed)
                {
                    Booking = _booking;
                    _resourcebooked = true;
                    return _resourcebooked;
                }
                if (_booking == null)
                {
                    await _client.PostExceptionAsync<bool>("Booking returned null response", "Booking API Error", "").ConfigureAwait(false);
                }
                _resourcebooked = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            return _resourcebooked;
        }


        /// <summary>
        /// Clears the shared automatic add-on state and asks the server whether the resource has
        /// automatic add-ons; on a true result it sets the shared flag and loads the list through
        /// GetResourceAutoAddons. The local valid is never set, so the returned value stays false.
        /// </summary>
        public async Task<bool> CheckAndGetResourceAutoAddons(string ResourceId)
        {
            IsBusy = true;
            bool valid = false;

            // The state is reset before the request, so a failed or negative check leaves no
            // add-ons from an earlier resource behind.
            Shared.Instance.ResourceAutoAddonsList = null;
            Shared.Instance.IsResourceHasAutomaticAddons = false;

            try
            {
                IsResourceAutoAddons IsResourceAutoAddons = await _client.GetJsonAsync<IsResourceAutoAddons>(String.Format(
                    "/api/Resource/CheckResourceHasAutomaticAddons/" + ResourceId)).ConfigureAwait(false);

                
                // A null response throws here and is caught below, leaving the cleared state in
                // place.
                if (IsResourceAutoAddons.Result == true)
                {
                    Shared.Instance.IsResourceHasAutomaticAddons = true;
                    await GetResourceAutoAddons(ResourceId);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            IsBusy = false;
            return valid;
        }
        /// <summary>
        /// Loads the client-matter and code-lookup chargeback configurations, then the booking's
        /// chargebacks, and sets the edit-text visibility flags and labels for each section.
        /// Finally it sets Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking. Exceptions
        /// are not caught here.
        /// </summary>
        public async Task ConfigurationEnableCheck()
        {
            ClientMatterConfiguration clientMatterConfiguration= await _client.GetJsonAsync<ClientMatterConfiguration>(
                   "/api/Chargeback/GetClientMatterConfiguration").ConfigureAwait(false);
            ClientMatterConfigurationData = clientMatterConfiguration;

            CodeLookupConfiguration codeLookupConfiguration = await _client.GetJsonAsync<CodeLookupConfiguration>(
                  "/api/Chargeback/GetCodeLookupConfiguration").ConfigureAwait(false);
            CodeLookupConfigurationData= codeLookupConfiguration;

            // Must run after both configurations are stored, because GetChargebackDetail reads
            // them to decide which fields go into the edit text.
            await GetChargebackDetail();

            // IsChargebackCountCheck is written only by GetChargebackDetail in edit-booking mode;
            // otherwise it keeps whatever value it had before. When it is false, the feature is
            // marked disabled and the visibility flags are left untouched.
            if(!IsChargebackCountCheck)
            {
                Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking = false;
                return;
            }
            // A section's edit text is shown only when the feature is enabled or the booking is
            // being edited, and the text built from the chargebacks is non-blank; in every branch
            // shown the list view is hidden.
            if (ClientMatterConfigurationData != null)
            {
                if ((ClientMatterConfigurationData.FeatureEnabled || Shared.Instance.IsEditBooking) )
                {
                    if(ClientMatterConfigurationData != null)
                    {
                        if (ClientMatterConfigurationData.FeatureEnabled || Shared.Instance.IsEditBooking)
                        {
                            if (!string.IsNullOrWhiteSpace(ClientMatterEditText))
                            {
                                IsclientMatterEditTextVisible = true;
                                IsClientMatterListVisible = false;
                                ClientMatterFeatureLabel = ClientMatterConfigurationData.FeatureLabel;
                            }
                            else
                            {
                                IsclientMatterEditTextVisible = false;
                                IsClientMatterListVisible = false;
                            }
                        }
                        else
                        {
                            IsclientMatterEditTextVisible = false;
                            IsClientMatterListVisible = false;
                        }
                    }
                    else
                    {
                        IsclientMatterEditTextVisible = false;
                        IsClientMatterListVisible = false;
                    }
                }
            }

            if (CodeLookupConfigurationData != null)
            {
                if (CodeLookupConfigurationData.FeatureEnabled || Shared.Instance.IsEditBooking)
                {
                    if (CodeLookupConfigurationData != null)
                    {
                        if (CodeLookupConfigurationData.FeatureEnabled || Shared.Instance.IsEditBooking)
                        {
                            if (!string.IsNullOrWhiteSpace(CodeLookupEditText))
                            {
                                IscodeLookupEditTextVisible = true;
                                IsCodeLookupListVisible = false;
                                CodeLookupFeatureLabel = CodeLookupConfigurationData.FeatureLabel;
                            }
                            else
                            {
                                IscodeLookupEditTextVisible = false;
                                IsCodeLookupListVisible = false;
                            }
                        }
                        else
                        {
                            IscodeLookupEditTextVisible = false;
                            IsCodeLookupListVisible = false;
                        }
                    }
                    else
                    {
                        IscodeLookupEditTextVisible = false;
                        IsCodeLookupListVisible = false;
                    }
                }
            }
            // The shared enabled flag is true only when both configurations loaded and at least
            // one of the two features is enabled. Example: client matter enabled and code lookup
            // disabled gives true, while a missing code-lookup configuration gives false.
            if (ClientMatterConfigurationData != null && CodeLookupConfigurationData != null)
            {
                if (ClientMatterConfigurationData.FeatureEnabled || CodeLookupConfigurationData.FeatureEnabled)
                {
                    Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking = true;
                }
                else
                {
                    Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking = false;
                }
            }
            else
            {
                Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking = false;
            }

        }
        /// <summary>
        /// In edit-booking mode, fetches the chargebacks of the selected booking, copies them into
        /// BookingChargebacks, and fills the selected client matter, the selected code lookup and
        /// their edit texts. It also sets IsChargebackCountCheck, which ConfigurationEnableCheck
        /// reads next. Outside edit mode it does nothing.
        /// </summary>
        private async Task GetChargebackDetail()
        {
            if(Shared.Instance.IsEditBooking)
            {
                List<BookingChargeback> bookingChargebacks = await _client.GetJsonAsync<List<BookingChargeback>>(String.Format(
                    "/api/Chargeback/GetChargebacksForBooking/{0}", Shared.Instance.SelectedResourceBookingId)).ConfigureAwait(false);

                // A non-empty list is processed; an empty or null list only sets
                // IsChargebackCountCheck to false and leaves BookingChargebacks as it was.
                if(bookingChargebacks !=null && bookingChargebacks.Any())
                {
                    BookingChargebacks = new List<BookingChargeback>();
                    BookingChargebacks = bookingChargebacks;
                    foreach (BookingChargeback bookingChargeback in BookingChargebacks)
                    {
                        // Each chargeback is either client-matter or code-lookup. With several of
                        // one kind, later ones overwrite the selected fields, and client-matter
                        // ones keep appending to the edit text.
                        if(bookingChargeback.IsClientMatterOrCodeLookup)
                        {                           
                            SelectedClientMatter.Id = bookingChargeback.Id;
                            SelectedClientMatter.ClientNo = bookingChargeback.ClientNo;
                            SelectedClientMatter.ClientName = bookingChargeback.ClientName;
                            SelectedClientMatter.MatterNo = bookingChargeback.MatterNo;
                            SelectedClientMatter.MatterName = bookingChargeback.MatterName;
                            SelectedClientMatter.SpareField = bookingChargeback.SpareField;

                            // The edit text is built by appending to its current value, with a "-"
                            // before each part after the first, and each part is added only when
                            // its visibility setting is on and its value is non-blank. Example:
                            // ClientNo "C1", ClientName "Acme" and MatterNo "M7", all visible,
                            // give "C1-Acme-M7".
                            if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNoVisibleOnBooking && !string.IsNullOrWhiteSpace(bookingChargeback.ClientNo))
                            {
                                ClientMatterEditText = bookingChargeback.ClientNo;
                            }
                            // The hyphen check looks at the whole text so far, so a hidden or
                            // blank client number does not leave a leading "-".
                            if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNameVisibleOnBooking && !string.IsNullOrWhiteSpace(bookingChargeback.ClientName))
                            {
                                if (!string.IsNullOrEmpty(ClientMatterEditText))
                                {
                                    ClientMatterEditText += "-";
                                }
                                ClientMatterEditText += bookingChargeback.ClientName;
                            }

                            if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsMatterNoVisibleOnBooking && !string.IsNullOrWhiteSpace(bookingChargeback.MatterNo))
                            {
                                if (!string.IsNullOrEmpty(ClientMatterEditText))
                                {
                                    ClientMatterEditText += "-";
                                }
                                ClientMatterEditText += bookingChargeback.MatterNo;
                            }

                            if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsMatterNameVisibleOnBooking && !string.IsNullOrWhiteSpace(bookingChargeback.MatterName))
                            {
                                if (!string.IsNullOrEmpty(ClientMatterEditText))
                                {
                                    ClientMatterEditText += "-";
                                }
                                ClientMatterEditText += bookingChargeback.MatterName;
                            }

                            if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsMatterNameVisibleOnBooking && !string.IsNullOrWhiteSpace(bookingChargeback.SpareField))
                            {
                                if (!string.IsNullOrEmpty(ClientMatterEditText))
                                {
                                    ClientMatterEditText += "-";
                                }
                                ClientMatterEditText += bookingChargeback.SpareField;
                            }
                        }
                        else
                        {
                            // A code-lookup chargeback is used only when that configuration loaded
                            // and the merged debit code is non-blank, and it supplies both the
                            // selected code and the edit text.
                            if (CodeLookupConfigurationData != null && !string.IsNullOrWhiteSpace(bookingChargeback.MergedDebitCode))
                            {
                                SelectedCodeLookup.Id = bookingChargeback.Id;
                                SelectedCodeLookup.Field1 = bookingChargeback.MergedDebitCode;
                                CodeLookupEditText = bookingChargeback.MergedDebitCode;
                            }
                        }                      
                    }
                    // A non-empty chargeback list enables the check, unless both configurations
                    // loaded and both features are disabled.
                    IsChargebackCountCheck = true;

                    if(ClientMatterConfigurationData != null && CodeLookupConfigurationData!=null)
                    {
                        if (!ClientMatterConfigurationData.FeatureEnabled && !CodeLookupConfigurationData.FeatureEnabled)
                        {
                            IsChargebackCountCheck = false;
                        }
                    }
                    
                }
                else if (bookingChargebacks != null && bookingChargebacks.Count == 0)
                {
                    // An empty list and a null list both end with the check disabled.
                    IsChargebackCountCheck = false;
                }

                else if (bookingChargebacks == null)
                {
                    IsChargebackCountCheck = false;
                }
            }
        }

        /// <summary>
        /// Fetches the automatic add-ons of a resource, keeps those that appear among its allowed
        /// add-ons and pass the room, layout or booking-type rule and the start-time window, and
        /// stores them in Shared.Instance.ResourceAutoAddonsList. It returns true on every path,
        /// and failures are only logged.
        /// </summary>
        public async Task<bool> GetResourceAutoAddons(string ResourceId)
        {
            try
            {
                // The booking type compared against add-on booking-type ids comes from the global
                // "Mobile_DefaultBookingType" setting, not from the search criteria.
                string bookingType = ELBEREN.Utilities.AppSettingHelper.GetGlobalSettingValueByKey("Mobile_DefaultBookingType");
                var autoAddonsRequest = new { ResourceId = ResourceId, UITypeId = "48075600-d350-4587-8652-a4b13e30b4d8", LanguagePreference = Models.Shared.Instance.User.LanguagePreference };

                var responseTask = _client.PostJsonAsync<object, AutomaticAddonsList>("/api/Resource/AutomaticAddonsbyResource", autoAddonsRequest).ConfigureAwait(false);
                AutomaticAddonsList autoAddonsResponse = await responseTask;
              
                
                if (autoAddonsResponse != null)
                {
                    // Both lists must be non-empty; otherwise the shared list is not assigned and
                    // keeps its earlier value, which is null after CheckAndGetResourceAutoAddons.
                    if (autoAddonsResponse.AutomaticAddonList.Count > 0 && autoAddonsResponse.AllowedAddOns.Count > 0)
                    {
                        // An automatic add-on is kept only when its ResourceId equals the AddOnId
                        // of some allowed add-on.
                        List<AutomaticAddonList> allowedAutoAddons = autoAddonsResponse.AutomaticAddonList.Where(autoAddon => autoAddonsResponse.AllowedAddOns.Where(allowedAddon => allowedAddon.AddOnId == autoAddon.ResourceId).Any()).ToList();
                        if (allowedAutoAddons != null)
                        {
                            if (allowedAutoAddons.Any())
                            {
                                List<AutomaticAddonList> automaticAddonList = new List<AutomaticAddonList>();
                                foreach (AutomaticAddonList addon in allowedAutoAddons)
                                {
                                    bool flag = false;
                                    // The rules are checked in order room, layout, booking type,
                                    // and only the first rule set to true is tested. An add-on
                                    // marked by layout whose layouts do not match fails even if
                                    // its booking type would match.
                                    if (addon.IsAvailableByRoom)
                                    {
                                        flag = true;
                                    }
                                    else if (addon.IsAvailableByLayout)
                                    {
                                        if (!string.IsNullOrEmpty(addon.LayoutIds))
                                        {
                                            // Ids are stored as one '#'-separated string and need
                                            // an exact match. Example: "L1#L2" matches layout "L2"
                                            // but not "L".
                                            string[] words = addon.LayoutIds.ToString().Split('#');
                                            foreach (string word in words)
                                            {
                                                if (word == Shared.Instance.SearchCriteria.BookingLayoutId)
                                                {
                                                    flag = true;
                                                    break;
                                                }

                                            }
                                        }
                                    }
                                    else  if (addon.IsAvailableByBookingType)
                                    {
                                        if (!string.IsNullOrEmpty(addon.BookingTypeIds))
                                        {
                                            string[] words = addon.BookingTypeIds.ToString().Split('#');
                                            foreach (string word in words)
                                            {
                                                if (word == bookingType)
                                                {
                                                    flag = true;
                                                    break;
                                                }

                                            }
                                        }
                                    }

                                    TimeSpan searchstartTime = Models.Shared.Instance.SearchCriteria.StartTime;
                                    TimeSpan searchendtime = Models.Shared.Instance.SearchCriteria.EndTime;
                                    // The add-on's default start time must fall within the search
                                    // window, bounds included. Example: a 09:00–12:00 search keeps
                                    // "10:30" and "12:00" but drops "13:00".
                                    if (TimeSpan.TryParse(addon.DefaultStartTime, out TimeSpan ts))
                                    {
                                        if (flag && (string.IsNullOrEmpty(addon.DefaultStartTime) || ts == searchstartTime || (ts >= searchstartTime && ts <= searchendtime)))
                                        {
                                            automaticAddonList.Add(addon);
                                        }
                                    }
                                    else
                                    {
                                        // A default start time that does not parse is kept only
                                        // when it is empty; any other unparseable text excludes
                                        // the add-on.
                                        if (string.IsNullOrEmpty(addon.DefaultStartTime) && flag)
                                        {
                                            automaticAddonList.Add(addon);
                                        }
                                    }
                                }
                                // The filtered list replaces the shared one even when no add-on
                                // passed, so the shared list can end up empty but not null here.
                                Shared.Instance.ResourceAutoAddonsList = automaticAddonList;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // The result carries no outcome; callers can tell what happened only from
            // Shared.Instance.ResourceAutoAddonsList.
            return true;
        }
    }
}
