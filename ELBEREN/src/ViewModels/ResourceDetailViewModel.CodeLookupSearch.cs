/*
 * Searches an in-memory code-lookup list and pages its matches into a bound collection 50 at a
 * time. It also loads the client/matter and code-lookup master lists from a process-wide cache or
 * the API, and turns a tapped client/matter or code-lookup row into a new booking chargeback
 * entry. LoadCodeLookupMasterRecord fills CodeLookupMasterList, and LoadCodeLookupMasterRecords
 * filters it into CodeLookupMasterListTemp and shows the first page. CodeLookupLoadMoreClicked
 * then appends further pages, using CodeLookupLoadedCount as the cursor. Tapping a row locks the
 * search input, and the reset asks for confirmation before unlocking it and flagging or removing
 * the client/matter chargeback. Every method except CheckCodeLookupLoadMoreVisibleMethod catches
 * all exceptions, reports them to App Center Crashes and swallows them.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.Views;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ELBEREN.ViewModels
{
    public partial class ResourceDetailViewModel : BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Appends the next page of up to 50 filtered matches to the shown list. It relies on
        /// LoadCodeLookupMasterRecords having set CodeLookupLoadedCount to the size of the first
        /// page. For example, with 120 matches and 50 shown, one click shows 100 and keeps the
        /// button, and a second click adds the last 20, reaches 120 and hides it.
        /// </summary>
        private void CodeLookupLoadMoreClicked()
        {
            try
            {
                // When the cursor already equals the match count, Skip yields nothing, the count
                // stays put and the button is hidden below.
                if (CodeLookupMasterListTemp.Count >= CodeLookupLoadedCount)
                {
                    List<CodeLookup> nextPage = CodeLookupMasterListTemp.Skip(CodeLookupLoadedCount).Take(50).ToList();
                    // The cursor advances by the real page size rather than 50, so after a short
                    // last page it equals the match count exactly and the hide test below
                    // succeeds.
                    CodeLookupLoadedCount = CodeLookupLoadedCount + nextPage.Count;
                    foreach (CodeLookup codeLookup in nextPage)
                    {
                        // Items are added to the existing collection rather than replacing it, so
                        // the bound list keeps what it already shows and only grows.
                        CodeLookupMasterShowedList.Add(codeLookup);
                    }
                    if (CodeLookupLoadedCount >= CodeLookupMasterListTemp.Count)
                    {
                        IsCodeLookupLoadMoreVisible = false;
                    }
                    else
                    {
                        IsCodeLookupLoadMoreVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The cursor may already have advanced when an exception is swallowed here, so the
                // items it skipped past are not shown.
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Answers only whether at least one full page exists. With exactly 50 matches the button
        /// still shows, and a click then adds nothing and hides it.
        /// </summary>
        private bool CheckCodeLookupLoadMoreVisibleMethod(ObservableCollection<CodeLookup> data)
        {
            if (data.Count >= 50)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Filters the full code-lookup list by searchText and shows the first 50 matches. Text
        /// containing "/" is read as "Field1 prefix/other-field prefix". Any other text is matched
        /// as a prefix of each field that the configuration marks visible on search.
        /// </summary>
        public void LoadCodeLookupMasterRecords(string searchText)
        {
            try
            {
                // Each search restarts from the whole master list, so results do not narrow from
                // the previous search. Later steps replace Temp with a new collection and leave
                // CodeLookupMasterList itself untouched.
                CodeLookupMasterListTemp = CodeLookupMasterList;

                string[] arr = new string[1];

                if (searchText.Contains("/"))
                {
                    // For example, "10/ab" gives ["10", "ab"]. In "10/ab/c" the third part is
                    // ignored, and "10/" gives an empty second part, which takes the else branch
                    // below.
                    arr = searchText.Split('/');
                    if (arr[1].Length > 0)
                    {
                        // Filtering runs only when Field1 and at least one of Fields 2 to 4 are
                        // searchable. Otherwise Temp keeps the full list and the shown list keeps
                        // whatever it held before.
                        if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && (CodeLookupConfigurationData.IsField2VisibleOnSearch || CodeLookupConfigurationData.IsField3VisibleOnSearch || CodeLookupConfigurationData.IsField4VisibleOnSearch))
                        {
                            // The seven branches below cover every on/off mix of Fields 2 to 4
                            // with Field1 on. They differ only in which of those fields are tested
                            // against the second part.
                            if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && CodeLookupConfigurationData.IsField2VisibleOnSearch && CodeLookupConfigurationData.IsField3VisibleOnSearch && CodeLookupConfigurationData.IsField4VisibleOnSearch)
                            {
                                // Field1 is compared as typed, so its prefix is case-sensitive,
                                // while the other fields are lower-cased on both sides. For
                                // example, "10/ab" matches Field1 "1001" with Field2 "ABC", but
                                // not Field1 "x10".
                                List<CodeLookup> filterdList = CodeLookupMasterListTemp.Where(c => c.Field1.StartsWith(arr[0])
                                                                              && (c.Field2.ToLower().StartsWith(arr[1].ToLower())
                                                                              || c.Field3.ToLower().StartsWith(arr[1].ToLower())
                                                                              || c.Field4.ToLower().StartsWith(arr[1].ToLower()))).ToList();

                                // Temp holds every match so that load-more can page through them.
                                // The filter list and the shown list get only the first 50.
                                CodeLookupMasterListTemp = new ObservableCollection<CodeLookup>(filterdList);
                                CodeLookupFilterList = new List<CodeLookup>(filterdList.Take(50));
                                CodeLookupMasterShowedList = new ObservableCollection<CodeLookup>(filterdList.Take(50));
                                // The button depends on the full match count, so it appears once
                                // there are at least 50 matches.
                                IsCodeLookupLoadMoreVisible = CheckCodeLookupLoadMoreVisibleMethod(CodeLookupMasterListTemp);
                                IsCodeLookupListVisibleCheckmethod();
                            }
                            else if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && CodeLookupConfigurationData.IsField2VisibleOnSearch && CodeLookupConfigurationData.IsField3VisibleOnSearch && !CodeLookupConfigurationData.IsField4VisibleOnSearch)
                            {
                                List<CodeLookup> filterdList = CodeLookupMasterListTemp.Where(c => c.Field1.StartsWith(arr[0])
                                                                              && (c.Field2.ToLower().StartsWith(arr[1].ToLower())
                                                                              || c.Field3.ToLower().StartsWith(arr[1].ToLower()))).ToList();

                                CodeLookupMasterListTemp = new ObservableCollection<CodeLookup>(filterdList);
                                CodeLookupFilterList = new List<CodeLookup>(filterdList.Take(50));
                                CodeLookupMasterShowedList = new ObservableCollection<CodeLookup>(filterdList.Take(50));
                                IsCodeLookupLoadMoreVisible = CheckCodeLookupLoadMoreVisibleMethod(CodeLookupMasterListTemp);
                                IsCodeLookupListVisibleCheckmethod();
                            }
                            else if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && CodeLookupConfigurationData.IsField2VisibleOnSearch && !CodeLookupConfigurationData.IsField3VisibleOnSearch && CodeLookupConfigurationData.IsField4VisibleOnSearch)
                            {
                                // Field2 or Field4 must start with the second part, and Field3 is
                                // not consulted.
                                List<CodeLookup> filterdList = CodeLookupMasterListTemp.Where(c => c.Field1.StartsWith(arr[0])
                                                                              && (c.Field2.ToLower().StartsWith(arr[1].ToLower())
                                                                              || c.Field4.ToLower().StartsWith(arr[1].ToLower()))).ToList();
                                CodeLookupMasterListTemp = new ObservableCollection<CodeLookup>(filterdList);
                                CodeLookupFilterList = new List<CodeLookup>(filterdList.Take(50));
                                CodeLookupMasterShowedList = new ObservableCollection<CodeLookup>(filterdList.Take(50));
                                IsCodeLookupLoadMoreVisible = CheckCodeLookupLoadMoreVisibleMethod(CodeLookupMasterListTemp);
                                IsCodeLookupListVisibleCheckmethod();
                            }
                            else if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && CodeLookupConfigurationData.IsField2VisibleOnSearch && !CodeLookupConfigurationData.IsField3VisibleOnSearch && !CodeLookupConfigurationData.IsField4VisibleOnSearch)
                            {
                                List<CodeLookup> filterdList = CodeLookupMasterListTemp.Where(c => c.Field1.StartsWith(arr[0])
                                                                              && c.Field2.ToLower().StartsWith(arr[1].ToLower())).ToList();

                                CodeLookupMasterListTemp = new ObservableCollection<CodeLookup>(filterdList);
                                CodeLookupFilterList = new List<CodeLookup>(filterdList.Take(50));
                                CodeLookupMasterShowedList = new ObservableCollection<CodeLookup>(filterdList.Take(50));
                                IsCodeLookupLoadMoreVisible = CheckCodeLookupLoadMoreVisibleMethod(CodeLookupMasterListTemp);
                                IsCodeLookupListVisibleCheckmethod();
                            }
                            else if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && !CodeLookupConfigurationData.IsField2VisibleOnSearch && CodeLookupConfigurationData.IsField3VisibleOnSearch && CodeLookupConfigurationData.IsField4VisibleOnSearch)
                            {
                                // With Field2 not searchable, only Field3 and Field4 are tested
                                // against the second part.
                                List<CodeLookup> filterdList = CodeLookupMasterListTemp.Where(c => c.Field1.StartsWith(arr[0])
                                                                              && (c.Field3.ToLower().StartsWith(arr[1].ToLower())
                                                                              || c.Field4.ToLower().StartsWith(arr[1].ToLower()))).ToList();

                                CodeLookupMasterListTemp = new ObservableCollection<CodeLookup>(filterdList);
                                CodeLookupFilterList = new List<CodeLookup>(filterdList.Take(50));
                                CodeLookupMasterShowedList = new ObservableCollection<CodeLookup>(filterdList.Take(50));
                                IsCodeLookupLoadMoreVisible = CheckCodeLookupLoadMoreVisibleMethod(CodeLookupMasterListTemp);
                                IsCodeLookupListVisibleCheckmethod();

                            }
                            else if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && !CodeLookupConfigurationData.IsField2VisibleOnSearch && CodeLookupConfigurationData.IsField3VisibleOnSearch && !CodeLookupConfigurationData.IsField4VisibleOnSearch)
                            {
                                List<CodeLookup> filterdList = CodeLookupMasterListTemp.Where(c => c.Field1.StartsWith(arr[0])
                                                                             && c.Field3.ToLower().StartsWith(arr[1].ToLower())).ToList();

                                CodeLookupMasterListTemp = new ObservableCollection<CodeLookup>(filterdList);
                                CodeLookupFilterList = new List<CodeLookup>(filterdList.Take(50));
                                CodeLookupMasterShowedList = new ObservableCollection<CodeLookup>(filterdList.Take(50));
                                IsCodeLookupLoadMoreVisible = CheckCodeLookupLoadMoreVisibleMethod(CodeLookupMasterListTemp);
                                IsCodeLookupListVisibleCheckmethod();
                            }
                            else if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && !CodeLookupConfigurationData.IsField2VisibleOnSearch && !CodeLookupConfigurationData.IsField3VisibleOnSearch && CodeLookupConfigurationData.IsField4VisibleOnSearch)
                            {
                                List<CodeLookup> filterdList = CodeLookupMasterListTemp.Where(c => c.Field1.StartsWith(arr[0])
                                                                             && c.Field4.ToLower().StartsWith(arr[1].ToLower())).ToList();

                                CodeLookupMasterListTemp = new ObservableCollection<CodeLookup>(filterdList);
                                CodeLookupFilterList = new List<CodeLookup>(filterdList.Take(50));
                                CodeLookupMasterShowedList = new ObservableCollection<CodeLookup>(filterdList.Take(50));
                                IsCodeLookupLoadMoreVisible = CheckCodeLookupLoadMoreVisibleMethod(CodeLookupMasterListTemp);
                                IsCodeLookupListVisibleCheckmethod();
                            }
                        }
                    }
                    else
                    {
                        // Text such as "10/" empties the shown list and hides the button, but Temp
                        // stays the full list. The cursor then ends at 0.
                        CodeLookupMasterShowedList = new ObservableCollection<CodeLookup>();
                        IsCodeLookupLoadMoreVisible = false;
                    }
                }
                else
                {
                    // Picks the first entry in codeLookUpconfigs whose four flags equal the
                    // configuration's four search-visibility flags. If none match, or the
                    // configuration is null, nothing is filtered or shown anew.
                    foreach (bool[] config in codeLookUpconfigs)
                    {
                        if (CodeLookupConfigurationData != null && config[0] == CodeLookupConfigurationData.IsField1VisibleOnSearch && config[1] == CodeLookupConfigurationData.IsField2VisibleOnSearch && config[2] == CodeLookupConfigurationData.IsField3VisibleOnSearch && config[3] == CodeLookupConfigurationData.IsField4VisibleOnSearch)
                        {
                            // For example, with flags {true, false, true, false} and text "ab",
                            // items whose Field1 or Field3 starts with "ab", ignoring case, are
                            // kept. Unlike the slash path, CodeLookupFilterList is left as it was.
                            List<CodeLookup> filterdList = CodeLookupMasterListTemp.Where(c => (config[0] && c.Field1.ToLower().StartsWith(searchText.ToLower()))
                                                                          || (config[1] && c.Field2.ToLower().StartsWith(searchText.ToLower()))
                                                                          || (config[2] && c.Field3.ToLower().StartsWith(searchText.ToLower()))
                                                                          || (config[3] && c.Field4.ToLower().StartsWith(searchText.ToLower()))).ToList();

                            CodeLookupMasterListTemp = new ObservableCollection<CodeLookup>(filterdList);
                            CodeLookupMasterShowedList = new ObservableCollection<CodeLookup>(filterdList.Take(50));
                            // The shown list holds at most 50 items, so this test is true exactly
                            // when there are 50 or more matches, the same outcome as testing Temp.
                            IsCodeLookupLoadMoreVisible = CheckCodeLookupLoadMoreVisibleMethod(CodeLookupMasterShowedList);
                            IsCodeLookupListVisibleCheckmethod();

                            // Stops after the first matching configuration, so each search is
                            // applied at most once.
                            break;
                        }
                    }
                }
                // Puts the paging cursor just after the items now shown, so the next load-more
                // starts there. A null shown list counts as 0.
                CodeLookupLoadedCount = CodeLookupMasterShowedList?.Count ?? 0;
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }

        /// <summary>
        /// Fills the client/matter list from the shared cache when the cache holds any items.
        /// Otherwise it fetches the list from the API and caches it. A null or empty response
        /// leaves both the view-model lists and the cache unchanged, so the next call asks the API
        /// again.
        /// </summary>
        public async Task LoadClientMatterMasterRecord()
        {
            try
            {
                if (Shared.Instance.ClientMatterMasterList != null && Shared.Instance.ClientMatterMasterList.Any())
                {
                    // Both properties receive the same new collection instance, which wraps a copy
                    // of the cached items, so changes to it do not reach the cache.
                    ClientMatterMasterList = ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(Shared.Instance.ClientMatterMasterList);
                    return;
                }

                // Every filter is an empty string, and the whole returned list is used as the
                // master set.
                ClientMatterCriteria clientMatterCriteria = new ClientMatterCriteria(clientNoLike: string.Empty, clientNameLike: string.Empty, matterNoLike: string.Empty, matterNameLike: string.Empty, spareFieldLike: string.Empty);

                // Because of ConfigureAwait(false), the property assignments after this await may
                // run on a background thread rather than the UI thread.
                var lst = await _client.PostJsonAsync<object, List<ClientMatter>>("/api/Chargeback/GetClientMatterMasterRecords", clientMatterCriteria).ConfigureAwait(false);


                if (lst != null && lst.Any())
                {
                    ClientMatterMasterList = ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(lst);
                    // The cache keeps the fetched List itself, while the view model works on its
                    // own collection built from it.
                    Shared.Instance.ClientMatterMasterList = lst;
                }
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }

        /// <summary>
        /// Same cache-then-API pattern as the client/matter load. CodeLookupMasterList filled here
        /// is the source that every code-lookup search restarts from.
        /// </summary>
        public async Task LoadCodeLookupMasterRecord()
        {
            try
            {
                if (Shared.Instance.CodeLookupMasterList != null && Shared.Instance.CodeLookupMasterList.Any())
                {
                    CodeLookupMasterList = CodeLookupMasterListTemp = new ObservableCollection<CodeLookup>(Shared.Instance.CodeLookupMasterList);
                    return;
                }

                CodeLookupCriteria codeLookupCriteria = new CodeLookupCriteria(field1Like: string.Empty, field2Like: string.Empty, field3Like: string.Empty, field4Like: string.Empty);

                var lst = await _client.PostJsonAsync<object, List<CodeLookup>>("/api/Chargeback/GetCodeLookupMasterRecords", codeLookupCriteria).ConfigureAwait(false);

                if (lst != null && lst.Any())
                {
                    // Both properties share one collection instance until a search replaces Temp
                    // with a filtered one.
                    CodeLookupMasterList = CodeLookupMasterListTemp = new ObservableCollection<CodeLookup>(lst);
                    Shared.Instance.CodeLookupMasterList = lst;
                }
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);

            }
        }

        /// <summary>
        /// Records the tapped client/matter and adds a new, unsaved chargeback entry for it. It
        /// then builds the display text from the fields the configuration shows on booking, may
        /// copy the client name into the booking title, and locks the search input until a reset.
        /// </summary>
        private void ClientMatterTappedAsyc(ClientMatter arg)
        {
            try
            {
                if (arg != null)
                {
                    SelectedClientMatter = arg;
                    IsClientMatterEditable = true;

                    // Id -1 with IsNew marks an entry not yet saved, and the reset method matches
                    // such entries on IsNew and IsClientMatterOrCodeLookup. new Guid throws on a
                    // malformed id string, and the catch below then skips every step after this
                    // one.
                    BookingChargebacks.Add(new BookingChargeback()
                    {
                        Id = -1,
                        ChargebackId = Guid.NewGuid(),
                        BookingId = (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking || Shared.Instance.IsEditBooking) ? new Guid(Shared.Instance.SelectedResourceBookingId) : new Guid(Shared.Instance.BookingId),
                        ClientNo = arg.ClientNo,
                        ClientName = arg.ClientName,
                        MatterNo = arg.MatterNo,
                        MatterName = arg.MatterName,
                        SpareField = (arg.SpareField),
                        MergedDebitCode = null,
                        DebitCodeExtraValue = null,
                        IsClientMatterOrCodeLookup = true,
                        ClientMatterOrCodeLookupMasterId = -1,
                        IsDeletedFromDb = false,
                        CreatedOn = DateTime.UtcNow,
                        CreatedBy = Shared.Instance.User.DisplayName,
                        ModifiedOn = null,
                        ModifiedBy = null,
                        DeletedOn = null,
                        DeletedBy = null,
                        IsNew = true
                    });

                    // Visible parts are joined in a fixed order, ClientNo, ClientName, MatterNo,
                    // MatterName, SpareField, with "-" placed only after text that is already
                    // non-empty. For example, with only ClientNo and MatterNo visible, "C1" and
                    // "M9" give "C1-M9".
                    ClientMatterText = string.Empty;
                    IsClientMatterTextSearchable = false;
                    if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNoVisibleOnBooking)
                    {
                        ClientMatterText = arg.ClientNo;
                    }
                    if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNameVisibleOnBooking)
                    {
                        if (!string.IsNullOrEmpty(ClientMatterText))
                        {
                            ClientMatterText += "-";
                        }
                        ClientMatterText += arg.ClientName;
                    }
                    if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsMatterNoVisibleOnBooking)
                    {
                        if (!string.IsNullOrEmpty(ClientMatterText))
                        {
                            ClientMatterText += "-";
                        }
                        ClientMatterText += arg.MatterNo;
                    }
                    if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsMatterNameVisibleOnBooking)
                    {
                        if (!string.IsNullOrEmpty(ClientMatterText))
                        {
                            ClientMatterText += "-";
                        }
                        ClientMatterText += arg.MatterName;
                    }
                    if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsSpareFieldVisibleOnBooking)
                    {
                        if (!string.IsNullOrEmpty(ClientMatterText))
                        {
                            ClientMatterText += "-";
                        }
                        ClientMatterText += arg.SpareField;
                    }

                    // The setting is read as text and counts as on only when it equals "true",
                    // ignoring case.
                    string isTitleDisplayedOnBooking = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, SelectedResourcePropertyId, "Mobile_IsTitleDisplayed", false);

                    // The title is filled only when it is still blank, so a title the user already
                    // typed is never overwritten.
                    if (!string.IsNullOrEmpty(isTitleDisplayedOnBooking) && isTitleDisplayedOnBooking.ToLower().Equals("true") && ClientMatterConfigurationData != null && ClientMatterConfigurationData.PopulateBookingTitle && string.IsNullOrWhiteSpace(BookingTitle))
                    {
                        BookingTitle = arg.ClientName;
                    }

                    // These flags lock the client/matter input and show the reset action, and
                    // ClientMatterResetClicked sets them back.
                    IsClientMatterTextSearchable = false;
                    ClientMatterEnable = false;
                    IsClientMatterListVisible = false;
                    IsClientMatterResetVisible = true;
                }
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }

        /// <summary>
        /// Records the tapped code lookup, merges the fields selected by MergeFields into
        /// CodeLookupText, and adds a chargeback entry carrying that text. Afterwards it locks the
        /// input in the same way as a client/matter selection.
        /// </summary>
        private void CodeLookupTappedAsyc(CodeLookup arg)
        {
            try
            {
                if (arg != null)
                {
                    SelectedCodeLookup = arg;
                    IsCodeLookupEditable = true;

                    // MergeFields must hold at least four characters, with '1' at position i
                    // choosing field i+1. A shorter string throws when indexed below, after the
                    // selection has already been stored.
                    char[] mergedFields = CodeLookupConfigurationData.MergeFields.ToCharArray();
                    CodeLookupText = string.Empty;

                    // Text was just cleared, so an included Field1 always becomes the start of the
                    // merged text.
                    if (CodeLookupConfigurationData != null && mergedFields[0].Equals('1'))
                    {
                        CodeLookupText = arg.Field1;
                        IsCodeLookupTextSearchable = false;
                    }
                    if (CodeLookupConfigurationData != null && mergedFields[1].Equals('1'))
                    {
                        // Fields 2 to 4 are appended to whatever CodeLookupText already holds,
                        // after FieldSeparator when it is non-empty. For example, with "1100", separator "-",
                        // Field1 "10" and Field2 "A", the text is "10-A".
                        CodeLookupText = string.IsNullOrEmpty(CodeLookupText) ? arg.Field2 : CodeLookupText + CodeLookupConfigurationData.FieldSeparator + arg.Field2;
                        IsCodeLookupTextSearchable = false;
                    }
                    if (CodeLookupConfigurationData != null && mergedFields[2].Equals('1'))
                    {
                        CodeLookupText = string.IsNullOrEmpty(CodeLookupText) ? arg.Field3 : CodeLookupText + CodeLookupConfigurationData.FieldSeparator + arg.Field3;
                        IsCodeLookupTextSearchable = false;
                    }
                    if (CodeLookupConfigurationData != null && mergedFields[3].Equals('1'))
                    {
                        CodeLookupText = string.IsNullOrEmpty(CodeLookupText) ? arg.Field4 : CodeLookupText + CodeLookupConfigurationData.FieldSeparator + arg.Field4;
                        IsCodeLookupTextSearchable = false;
                    }

                    // The merged text is stored as MergedDebitCode, and IsClientMatterOrCodeLookup
                    // is false. These two values keep this entry apart from client/matter entries
                    // when a reset looks for one.
                    BookingChargebacks.Add(new BookingChargeback()
                    {
                        Id = -1,
                        ChargebackId = Guid.NewGuid(),
                        BookingId = (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking || Shared.Instance.IsEditBooking) ? new Guid(Shared.Instance.SelectedResourceBookingId) : new Guid(Shared.Instance.BookingId),
                        ClientNo = null,
                        ClientName = null,
                        MatterNo = null,
                        MatterName = null,
                        SpareField = null,
                        MergedDebitCode = CodeLookupText,
                        DebitCodeExtraValue = null,
                        IsClientMatterOrCodeLookup = false,
                        ClientMatterOrCodeLookupMasterId = -1,
                        IsDeletedFromDb = false,
                        CreatedOn = DateTime.UtcNow,
                        CreatedBy = Shared.Instance.User.DisplayName,
                        ModifiedOn = null,
                        ModifiedBy = null,
                        DeletedOn = null,
                        DeletedBy = null,
                        IsNew = true
                    });

                    IsCodeLookupTextSearchable = false;
                    CodeLookupEnable = false;
                    IsCodeLookupListVisible = false;
                    IsCodeLookupResetVisible = true;
                }
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }

        /// <summary>
        /// After the user confirms, undoes a client/matter selection and unlocks the search input.
        /// In edit mode the matching chargebacks stay in the collection flagged as deleted.
        /// Otherwise the first entry without a merged debit code is removed outright. Choosing
        /// Cancel changes nothing.
        /// </summary>
        private async void ClientMatterResetClicked(ClientMatter arg)
        {
            try
            {
                if (arg != null)
                {
                    // DisplayAlert returns true only for the accept button, here Alert_Ok.
                    if (await Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Reset_Check_Message, MessageConstants.Alert_Ok, MessageConstants.Alert_Cancel))
                    {
                        SelectedClientMatter = null;
                        IsClientMatterResetVisible = false;
                        IsClientMatterTextSearchable = true;
                        ClientMatterEnable = true;
                        // The result list stays hidden until the user searches again.
                        IsClientMatterListVisible = false;
                        ClientMatterText = string.Empty;

                        if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking)
                        {
                            // The mutations run inside Select, so they happen only because the
                            // trailing ToList enumerates it. A saved entry is matched on the
                            // ClientMatter's Id, which holds the entry's own Id; an entry added
                            // here (Id -1) is matched as the new client/matter entry.
                            BookingChargebacks.Where(x => x.IsNew ? x.IsClientMatterOrCodeLookup : x.Id == arg.Id).ToList().Select(s =>
                            {
                                // Most assignments here store a value back into the same property
                                // and change nothing. Only BookingId, MergedDebitCode,
                                // DebitCodeExtraValue, IsDeletedFromDb, the modified fields and
                                // the deleted fields actually change.
                                s.Id = s.Id;
                                s.ChargebackId = s.ChargebackId;
                                s.BookingId = Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking || Shared.Instance.IsEditBooking ? new Guid(Shared.Instance.SelectedResourceBookingId) : new Guid(Shared.Instance.BookingId);
                                s.ClientNo = s.ClientNo;
                                s.ClientName = s.ClientName;
                                s.MatterNo = s.MatterNo;
                                s.MatterName = s.MatterName;
                                s.SpareField = s.SpareField;
                                s.MergedDebitCode = null;
                                s.DebitCodeExtraValue = null;
                                s.IsClientMatterOrCodeLookup = s.IsClientMatterOrCodeLookup;
                                s.ClientMatterOrCodeLookupMasterId = s.ClientMatterOrCodeLookupMasterId;
                                // The entry is kept but flagged deleted, with the time and user
                                // recorded, so the flag carries the removal in edit mode.
                                s.IsDeletedFromDb = true;
                                s.CreatedOn = s.CreatedOn;
                                s.CreatedBy = s.CreatedBy;
                                s.ModifiedOn = null;
                                s.ModifiedBy = null;
                                s.DeletedOn = DateTime.UtcNow;
                                s.DeletedBy = Shared.Instance.User.DisplayName;
                                s.IsNew = s.IsNew;
                                return s;
                            }).ToList();
                        }
                        else
                        {
                            // Code-lookup entries carry merged text in MergedDebitCode, so the
                            // first blank one is normally the client/matter entry. For example,
                            // with a client/matter entry and a code-lookup entry "10-A", the
                            // client/matter one is removed. A code-lookup entry whose merged text
                            // is empty would also match.
                            BookingChargeback bookingChargeback = BookingChargebacks.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.MergedDebitCode));

                            BookingChargebacks.Remove(bookingChargeback);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }
    }
}
