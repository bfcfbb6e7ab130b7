/*
 * Works out how the search screen lays out the code-lookup fields, and filters and pages the
 * client/matter list as the user types. LoadCodeLookupMasterOnSearchConfiguration reads the four
 * search flags in CodeLookupConfigurationData and turns them into one layout flag and a
 * placeholder text. LoadClientMatterMasterRecords starts from ClientMatterMasterList on each call
 * and stores the filtered set in ClientMatterMasterListTemp. Only the first 50 of those records
 * are put into ClientMatterMasterShowedList, and IsClientMatterLoadMoreVisible and
 * IsClientMatterListVisible are updated to match. ClientMatterLoadMoreClicked then adds later
 * batches of 50 from the same filtered set, using LoadedCount to track how many rows are already
 * shown.
 */
using Microsoft.AppCenter.Crashes;
using ELBEREN.Models;
using ELBEREN.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ELBEREN.ViewModels
{
    public partial class ResourceDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Chooses a layout from the combination of code-lookup fields enabled for search and sets
        /// the placeholder text. Each branch sets at most one layout flag to true and clears all
        /// the others. If no field is enabled, no branch matches and the layout flags keep their
        /// earlier values. If CodeLookupConfigurationData is null, the first copy below throws, the
        /// catch logs it, and neither the flags nor the placeholder change.
        /// </summary>
        private void LoadCodeLookupMasterOnSearchConfiguration()
        {
            try
            {
                // Copies the four flags into a local instance so the reflection query below can
                // count them without reading the shared configuration object.
                CodeLookupConfiguration codeLookupConfig = new CodeLookupConfiguration();
                codeLookupConfig.IsField1VisibleOnSearch = CodeLookupConfigurationData.IsField1VisibleOnSearch;
                codeLookupConfig.IsField2VisibleOnSearch = CodeLookupConfigurationData.IsField2VisibleOnSearch;
                codeLookupConfig.IsField3VisibleOnSearch = CodeLookupConfigurationData.IsField3VisibleOnSearch;
                codeLookupConfig.IsField4VisibleOnSearch = CodeLookupConfigurationData.IsField4VisibleOnSearch;

                // Gets the names of every public bool property on the copy whose value is true.
                // The repeated Where clauses all apply the same test, so the result is the same as
                // a single filter. For example, with Field1, Field2 and Field4 enabled, the list
                // holds three names and the three-column branch is chosen.
                List<string> listTrue = codeLookupConfig.GetType().GetProperties().Where(p => p.PropertyType == typeof(bool)).Where(p => (bool)p.GetValue(codeLookupConfig)).Where(p => (bool)p.GetValue(codeLookupConfig)).Where(p => (bool)p.GetValue(codeLookupConfig)).Where(p => (bool)p.GetValue(codeLookupConfig)).Select(p => p.Name).ToList();

                // The all-four case is tested first. The later branches for one or two fields list
                // each flag explicitly as on or off, so no combination can match more than one
                // branch.
                if(CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && CodeLookupConfigurationData.IsField2VisibleOnSearch && CodeLookupConfigurationData.IsField3VisibleOnSearch && CodeLookupConfigurationData.IsField4VisibleOnSearch)
                {
                    IsAllField = true;
                    IsCDAnyThreeColumnField = false;
                    IsField12Visible = false;
                    IsField34Visible = false;
                    IsField13Visible = false;
                    IsField24Visible = false;
                    IsField14Visible = false;
                    IsField23Visible = false;
                    IsField1Visible = false;
                    IsField2Visible = false;
                    IsField3Visible = false;
                    IsField4Visible = false;
                }
                else if (listTrue != null && listTrue.Count == 3)
                {
                    // Exactly three enabled fields, in any of the four possible choices, share one
                    // three-column layout. The layout flag does not say which three fields are
                    // enabled.
                    IsAllField = false;
                    IsCDAnyThreeColumnField = true;
                    IsField12Visible = false;
                    IsField34Visible = false;
                    IsField13Visible = false;
                    IsField24Visible = false;
                    IsField14Visible = false;
                    IsField23Visible = false;
                    IsField1Visible = false;
                    IsField2Visible = false;
                    IsField3Visible = false;
                    IsField4Visible = false;
                }
                else if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && !CodeLookupConfigurationData.IsField2VisibleOnSearch
                    && !CodeLookupConfigurationData.IsField3VisibleOnSearch && !CodeLookupConfigurationData.IsField4VisibleOnSearch)
                {
                    // Only Field1 is enabled, so the single-field layout for Field1 is shown. The
                    // next three branches do the same for Field2, Field3 and Field4.
                    IsAllField = false;
                    IsCDAnyThreeColumnField = false;
                    IsField12Visible = false;
                    IsField34Visible = false;
                    IsField13Visible = false;
                    IsField24Visible = false;
                    IsField14Visible = false;
                    IsField23Visible = false;
                    IsField1Visible = true;
                    IsField2Visible = false;
                    IsField3Visible = false;
                    IsField4Visible = false;
                }
                else if (CodeLookupConfigurationData != null && !CodeLookupConfigurationData.IsField1VisibleOnSearch && CodeLookupConfigurationData.IsField2VisibleOnSearch
                    && !CodeLookupConfigurationData.IsField3VisibleOnSearch && !CodeLookupConfigurationData.IsField4VisibleOnSearch)
                {
                    IsAllField = false;
                    IsCDAnyThreeColumnField = false;
                    IsField12Visible = false;
                    IsField34Visible = false;
                    IsField13Visible = false;
                    IsField24Visible = false;
                    IsField14Visible = false;
                    IsField23Visible = false;
                    IsField1Visible = false;
                    IsField2Visible = true;
                    IsField3Visible = false;
                    IsField4Visible = false;
                }
                else if (CodeLookupConfigurationData != null && !CodeLookupConfigurationData.IsField1VisibleOnSearch && !CodeLookupConfigurationData.IsField2VisibleOnSearch
                    && CodeLookupConfigurationData.IsField3VisibleOnSearch && !CodeLookupConfigurationData.IsField4VisibleOnSearch)
                {
                    IsAllField = false;
                    IsCDAnyThreeColumnField = false;
                    IsField12Visible = false;
                    IsField34Visible = false;
                    IsField13Visible = false;
                    IsField24Visible = false;
                    IsField14Visible = false;
                    IsField23Visible = false;
                    IsField1Visible = false;
                    IsField2Visible = false;
                    IsField3Visible = true;
                    IsField4Visible = false;
                }
                else if (CodeLookupConfigurationData != null && !CodeLookupConfigurationData.IsField1VisibleOnSearch && !CodeLookupConfigurationData.IsField2VisibleOnSearch
                    && !CodeLookupConfigurationData.IsField3VisibleOnSearch && CodeLookupConfigurationData.IsField4VisibleOnSearch)
                {
                    IsAllField = false;
                    IsCDAnyThreeColumnField = false;
                    IsField12Visible = false;
                    IsField34Visible = false;
                    IsField13Visible = false;
                    IsField24Visible = false;
                    IsField14Visible = false;
                    IsField23Visible = false;
                    IsField1Visible = false;
                    IsField2Visible = false;
                    IsField3Visible = false;
                    IsField4Visible = true;
                }
                else if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && CodeLookupConfigurationData.IsField2VisibleOnSearch
                    && !CodeLookupConfigurationData.IsField3VisibleOnSearch && !CodeLookupConfigurationData.IsField4VisibleOnSearch)
                {
                    // This is the first of six two-field branches. Each one turns on the paired
                    // flag named after the two enabled fields, here 1 and 2. The branches that
                    // follow cover 3+4, 1+3, 2+4, 1+4 and 2+3.
                    IsAllField = false;
                    IsCDAnyThreeColumnField = false;
                    IsField12Visible = true;
                    IsField34Visible = false;
                    IsField13Visible = false;
                    IsField24Visible = false;
                    IsField14Visible = false;
                    IsField23Visible = false;
                    IsField1Visible = false;
                    IsField2Visible = false;
                    IsField3Visible = false;
                    IsField4Visible = false;
                }
                else if (CodeLookupConfigurationData != null && !CodeLookupConfigurationData.IsField1VisibleOnSearch && !CodeLookupConfigurationData.IsField2VisibleOnSearch
                    && CodeLookupConfigurationData.IsField3VisibleOnSearch && CodeLookupConfigurationData.IsField4VisibleOnSearch)
                {
                    IsAllField = false;
                    IsCDAnyThreeColumnField = false;
                    IsField12Visible = false;
                    IsField34Visible = true;
                    IsField13Visible = false;
                    IsField24Visible = false;
                    IsField14Visible = false;
                    IsField23Visible = false;
                    IsField1Visible = false;
                    IsField2Visible = false;
                    IsField3Visible = false;
                    IsField4Visible = false;
                }
                else if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && !CodeLookupConfigurationData.IsField2VisibleOnSearch
                    && CodeLookupConfigurationData.IsField3VisibleOnSearch && !CodeLookupConfigurationData.IsField4VisibleOnSearch)
                {
                    IsAllField = false;
                    IsCDAnyThreeColumnField = false;
                    IsField12Visible = false;
                    IsField34Visible = false;
                    IsField13Visible = true;
                    IsField24Visible = false;
                    IsField14Visible = false;
                    IsField23Visible = false;
                    IsField1Visible = false;
                    IsField2Visible = false;
                    IsField3Visible = false;
                    IsField4Visible = false;
                }
                else if (CodeLookupConfigurationData != null && !CodeLookupConfigurationData.IsField1VisibleOnSearch && CodeLookupConfigurationData.IsField2VisibleOnSearch
                    && !CodeLookupConfigurationData.IsField3VisibleOnSearch && CodeLookupConfigurationData.IsField4VisibleOnSearch)
                {
                    IsAllField = false;
                    IsCDAnyThreeColumnField = false;
                    IsField12Visible = false;
                    IsField34Visible = false;
                    IsField13Visible = false;
                    IsField24Visible = true;
                    IsField14Visible = false;
                    IsField23Visible = false;
                    IsField1Visible = false;
                    IsField2Visible = false;
                    IsField3Visible = false;
                    IsField4Visible = false;
                }
                else if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch && !CodeLookupConfigurationData.IsField2VisibleOnSearch
                    && !CodeLookupConfigurationData.IsField3VisibleOnSearch && CodeLookupConfigurationData.IsField4VisibleOnSearch)
                {
                    IsAllField = false;
                    IsCDAnyThreeColumnField = false;
                    IsField12Visible = false;
                    IsField34Visible = false;
                    IsField13Visible = false;
                    IsField24Visible = false;
                    IsField14Visible = true;
                    IsField23Visible = false;
                    IsField1Visible = false;
                    IsField2Visible = false;
                    IsField3Visible = false;
                    IsField4Visible = false;
                }
                else if (CodeLookupConfigurationData != null && !CodeLookupConfigurationData.IsField1VisibleOnSearch && CodeLookupConfigurationData.IsField2VisibleOnSearch
                    && CodeLookupConfigurationData.IsField3VisibleOnSearch && !CodeLookupConfigurationData.IsField4VisibleOnSearch)
                {
                    IsAllField = false;
                    IsCDAnyThreeColumnField = false;
                    IsField12Visible = false;
                    IsField34Visible = false;
                    IsField13Visible = false;
                    IsField24Visible = false;
                    IsField14Visible = false;
                    IsField23Visible = true;
                    IsField1Visible = false;
                    IsField2Visible = false;
                    IsField3Visible = false;
                    IsField4Visible = false;
                }

                // The combined placeholder is used only when Field1 is enabled together with at
                // least one other field. For example, Field1 and Field3 give "GL Code / Field
                // Label". Field1 alone, or any set without Field1, gives "Field Label".
                if (CodeLookupConfigurationData != null && CodeLookupConfigurationData.IsField1VisibleOnSearch)
                {
                    if (CodeLookupConfigurationData.IsField2VisibleOnSearch ||
                        CodeLookupConfigurationData.IsField3VisibleOnSearch ||
                        CodeLookupConfigurationData.IsField4VisibleOnSearch)
                    {
                        CodeLookupPlaceHolderText = "GL Code / Field Label";
                    }
                    else
                    {
                        CodeLookupPlaceHolderText = "Field Label";
                    }
                }
                else
                {
                    CodeLookupPlaceHolderText = "Field Label";
                }

            }
            catch (Exception ex)
            {
                // Errors are logged to App Center Crashes and are not rethrown. Any flags already
                // assigned before the failure keep their new values.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Filters client/matter records by prefix. If the text contains '/', the part after the
        /// slash is matched against client and matter numbers. The part before the slash is then
        /// matched against the name fields within that result. Without a slash, the whole text is
        /// matched against every field that the matching configuration entry enables. Number
        /// matches are case-sensitive, and name matches compare lower-cased text.
        /// </summary>
        public void LoadClientMatterMasterRecords(string searchText)
        {
            string[] clientMatterSearch;

            try
            {
                // Resets the working set to the full master list, so each search filters from
                // scratch instead of narrowing the previous result. Later steps replace
                // ClientMatterMasterListTemp with new collections rather than removing items from
                // the master list.
                ClientMatterMasterListTemp = ClientMatterMasterList;

                // This one-element array is only a starting value. The slash branch replaces it,
                // and the no-slash branch never reads it.
                clientMatterSearch = new string[1];
                if (searchText.Contains("/"))
                {
                    // Splits at every '/'. "Acme/10" gives ["Acme", "10"], and "/10" gives ["",
                    // "10"]. With more slashes, only the first two parts are used.
                    clientMatterSearch = searchText.Split('/');
                    // When nothing follows the slash, as in "Acme/", the else branch empties the
                    // shown list and hides load more. ClientMatterMasterListTemp stays as the full
                    // list.
                    if (clientMatterSearch[1].Length != 0)
                    {
                        // First stage: number filtering, which runs only when at least one number
                        // field is searchable. With "Acme/10", it keeps records whose ClientNo or
                        // MatterNo, as configured, starts with "10".
                        if(ClientMatterConfigurationData != null && (ClientMatterConfigurationData.IsClientNoVisibleOnSearch || ClientMatterConfigurationData.IsMatterNoVisibleOnSearch))
                        {
                            if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNoVisibleOnSearch && ClientMatterConfigurationData.IsMatterNoVisibleOnSearch)
                            {
                                List<ClientMatter> tempList = ClientMatterMasterListTemp.Where(c => c.ClientNo.StartsWith(clientMatterSearch[1]) || c.MatterNo.StartsWith(clientMatterSearch[1])).ToList();
                                ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(tempList);
                                // Only the branch for both number fields also fills
                                // ClientMatterFilterList, with the first 50 matches.
                                ClientMatterFilterList = new List<ClientMatter>(tempList.Take(50));
                                ClientMatterMasterShowedList = new ObservableCollection<ClientMatter>(tempList.Take(50));
                                // Load more is shown when the filtered set holds 50 or more
                                // records. This threshold equals the 50-record page size.
                                IsClientMatterLoadMoreVisible = CheckClientMatterLoadMoreVisibleMethod(ClientMatterMasterListTemp);
                                IsClientMatterListVisibleCheckmethod();
                            }
                            else if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNoVisibleOnSearch && !ClientMatterConfigurationData.IsMatterNoVisibleOnSearch)
                            {
                                List<ClientMatter> tempList = ClientMatterMasterListTemp.Where(c => c.ClientNo.StartsWith(clientMatterSearch[1])).ToList();
                                ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(tempList);
                                ClientMatterMasterShowedList = new ObservableCollection<ClientMatter>(tempList.Take(50));
                                IsClientMatterLoadMoreVisible = CheckClientMatterLoadMoreVisibleMethod(ClientMatterMasterListTemp);
                                IsClientMatterListVisibleCheckmethod();
                            }
                            else if (ClientMatterConfigurationData != null && !ClientMatterConfigurationData.IsClientNoVisibleOnSearch && ClientMatterConfigurationData.IsMatterNoVisibleOnSearch)
                            {
                                List<ClientMatter> tempList = ClientMatterMasterListTemp.Where(c => c.MatterNo.StartsWith(clientMatterSearch[1])).ToList();
                                ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(tempList);
                                ClientMatterMasterShowedList = new ObservableCollection<ClientMatter>(tempList.Take(50));
                                IsClientMatterLoadMoreVisible = CheckClientMatterLoadMoreVisibleMethod(ClientMatterMasterListTemp);
                                IsClientMatterListVisibleCheckmethod();
                            }
                        }

                        // Second stage: name filtering, applied to the result of the number stage
                        // when any name field is searchable, so a record must pass both stages.
                        // The name part is the text before the slash. An empty name part, as in
                        // "/10", matches every record, because any string starts with the empty
                        // string.
                        if (ClientMatterConfigurationData != null && (ClientMatterConfigurationData.IsClientNameVisibleOnSearch || ClientMatterConfigurationData.IsMatterNameVisibleOnSearch || ClientMatterConfigurationData.IsSpareFieldVisibleOnSearch))
                        {
                            // All three name fields are searchable, so a record is kept if its
                            // client name, matter name or spare field starts with the name part,
                            // ignoring case.
                            if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNameVisibleOnSearch && ClientMatterConfigurationData.IsMatterNameVisibleOnSearch && ClientMatterConfigurationData.IsSpareFieldVisibleOnSearch)
                            {
                                List<ClientMatter> tempSearchList = ClientMatterMasterListTemp.Where(c => c.ClientName.ToLower().StartsWith(clientMatterSearch[0].ToLower()) || c.MatterName.ToLower().StartsWith(clientMatterSearch[0].ToLower())
                                || c.SpareField.ToLower().StartsWith(clientMatterSearch[0].ToLower())).ToList();
                                ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(tempSearchList);
                                ClientMatterMasterShowedList = new ObservableCollection<ClientMatter>(tempSearchList.Take(50));
                                IsClientMatterLoadMoreVisible = CheckClientMatterLoadMoreVisibleMethod(ClientMatterMasterListTemp);
                                IsClientMatterListVisibleCheckmethod();
                            }
                            else if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNameVisibleOnSearch && !ClientMatterConfigurationData.IsMatterNameVisibleOnSearch && ClientMatterConfigurationData.IsSpareFieldVisibleOnSearch)
                            {
                                List<ClientMatter> tempSearchList = ClientMatterMasterListTemp.Where(c => c.ClientName.ToLower().StartsWith(clientMatterSearch[0].ToLower())
                                || c.SpareField.ToLower().StartsWith(clientMatterSearch[0].ToLower())).ToList();
                                ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(tempSearchList);
                                ClientMatterMasterShowedList = new ObservableCollection<ClientMatter>(tempSearchList.Take(50));
                                IsClientMatterLoadMoreVisible = CheckClientMatterLoadMoreVisibleMethod(ClientMatterMasterListTemp);
                                IsClientMatterListVisibleCheckmethod();
                            }
                            else if (ClientMatterConfigurationData != null && !ClientMatterConfigurationData.IsClientNameVisibleOnSearch && ClientMatterConfigurationData.IsMatterNameVisibleOnSearch && !ClientMatterConfigurationData.IsSpareFieldVisibleOnSearch)
                            {
                                List<ClientMatter> tempSearchList = ClientMatterMasterListTemp.Where(c => c.MatterName.ToLower().StartsWith(clientMatterSearch[0].ToLower())).ToList();
                                ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(tempSearchList);
                                ClientMatterMasterShowedList = new ObservableCollection<ClientMatter>(tempSearchList.Take(50));
                                IsClientMatterLoadMoreVisible = CheckClientMatterLoadMoreVisibleMethod(ClientMatterMasterListTemp);
                                IsClientMatterListVisibleCheckmethod();
                            }
                            else if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNameVisibleOnSearch && !ClientMatterConfigurationData.IsMatterNameVisibleOnSearch && !ClientMatterConfigurationData.IsSpareFieldVisibleOnSearch)
                            {
                                List<ClientMatter> tempSearchList = ClientMatterMasterListTemp.Where(c => c.ClientName.ToLower().StartsWith(clientMatterSearch[0].ToLower())).ToList();
                                ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(tempSearchList);
                                ClientMatterMasterShowedList = new ObservableCollection<ClientMatter>(tempSearchList.Take(50));
                                IsClientMatterLoadMoreVisible = CheckClientMatterLoadMoreVisibleMethod(ClientMatterMasterListTemp);
                                IsClientMatterListVisibleCheckmethod();
                            }
                            else if (ClientMatterConfigurationData != null && !ClientMatterConfigurationData.IsClientNameVisibleOnSearch && ClientMatterConfigurationData.IsMatterNameVisibleOnSearch && ClientMatterConfigurationData.IsSpareFieldVisibleOnSearch)
                            {
                                List<ClientMatter> tempSearchList = ClientMatterMasterListTemp.Where(c => c.MatterName.ToLower().StartsWith(clientMatterSearch[0].ToLower())
                                || c.SpareField.ToLower().StartsWith(clientMatterSearch[0].ToLower())).ToList();
                                ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(tempSearchList);
                                ClientMatterMasterShowedList = new ObservableCollection<ClientMatter>(tempSearchList.Take(50));
                                IsClientMatterLoadMoreVisible = CheckClientMatterLoadMoreVisibleMethod(ClientMatterMasterListTemp);
                                IsClientMatterListVisibleCheckmethod();
                            }
                            else if (ClientMatterConfigurationData != null && ClientMatterConfigurationData.IsClientNameVisibleOnSearch && ClientMatterConfigurationData.IsMatterNameVisibleOnSearch && !ClientMatterConfigurationData.IsSpareFieldVisibleOnSearch)
                            {
                                List<ClientMatter> tempSearchList = ClientMatterMasterListTemp.Where(c => c.ClientName.ToLower().StartsWith(clientMatterSearch[0].ToLower()) || c.MatterName.ToLower().StartsWith(clientMatterSearch[0].ToLower())).ToList();
                                ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(tempSearchList);
                                ClientMatterMasterShowedList = new ObservableCollection<ClientMatter>(tempSearchList.Take(50));
                                IsClientMatterLoadMoreVisible = CheckClientMatterLoadMoreVisibleMethod(ClientMatterMasterListTemp);
                                IsClientMatterListVisibleCheckmethod();
                            }
                            else if (ClientMatterConfigurationData != null && !ClientMatterConfigurationData.IsClientNameVisibleOnSearch && !ClientMatterConfigurationData.IsMatterNameVisibleOnSearch && ClientMatterConfigurationData.IsSpareFieldVisibleOnSearch)
                            {
                                // Only the spare field is searchable. For example, "ab/" never
                                // reaches this point, but "ab/1" keeps number matches whose
                                // SpareField starts with "ab".
                                List<ClientMatter> tempSearchList = ClientMatterMasterListTemp.Where(c => c.SpareField.ToLower().StartsWith(clientMatterSearch[0].ToLower())).ToList();
                                ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(tempSearchList);
                                ClientMatterMasterShowedList = new ObservableCollection<ClientMatter>(tempSearchList.Take(50));
                                IsClientMatterLoadMoreVisible = CheckClientMatterLoadMoreVisibleMethod(ClientMatterMasterListTemp);
                                IsClientMatterListVisibleCheckmethod();
                            }
                        }
                    }
                    else
                    {
                        // There is no number part, so the list is shown empty and load more is
                        // hidden until the user types after the slash.
                        ClientMatterMasterShowedList = new ObservableCollection<ClientMatter>();
                        IsClientMatterLoadMoreVisible = false;
                    }
                }
                else
                {
                    // No slash: finds the entry in clientMatterConfigs whose five flags equal the
                    // current settings for client number, client name, matter number, matter name
                    // and spare field. That entry's flags then choose the fields to search. If no
                    // entry matches, nothing in this branch updates the lists or flags.
                    foreach (var config in clientMatterConfigs)
                    {
                        if (ClientMatterConfigurationData != null && config[0] == ClientMatterConfigurationData.IsClientNoVisibleOnSearch && config[1] == ClientMatterConfigurationData.IsClientNameVisibleOnSearch
                            && config[2] == ClientMatterConfigurationData.IsMatterNoVisibleOnSearch && config[3] == ClientMatterConfigurationData.IsMatterNameVisibleOnSearch && config[4] == ClientMatterConfigurationData.IsSpareFieldVisibleOnSearch)
                        {
                            // A record is kept if any enabled field starts with the text. For
                            // example, with client number and client name enabled, "10" matches
                            // ClientNo "1005" or a ClientName starting with "10".
                            List<ClientMatter> filterList = ClientMatterMasterListTemp.Where(c => (config[0] && c.ClientNo.StartsWith(searchText)) || (config[1] && c.ClientName.ToLower().StartsWith(searchText.ToLower())) ||
                            (config[2] && c.MatterNo.StartsWith(searchText)) ||
                            (config[3] && c.MatterName.ToLower().StartsWith(searchText.ToLower())) ||
                            (config[4] && c.SpareField.ToLower().StartsWith(searchText.ToLower()))).ToList();
                            ClientMatterMasterListTemp = new ObservableCollection<ClientMatter>(filterList);
                            ClientMatterMasterShowedList = new ObservableCollection<ClientMatter>(filterList.Take(50));
                            // Here the check uses the shown list, which holds at most 50 records.
                            // The button is therefore shown exactly when 50 are displayed, which
                            // happens when the filtered set has 50 or more records.
                            IsClientMatterLoadMoreVisible = CheckClientMatterLoadMoreVisibleMethod(ClientMatterMasterShowedList);
                            IsClientMatterListVisibleCheckmethod();
                            // Stops after the first matching entry, so only one filter is applied.
                            break;
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Logs the error without rethrowing, so a failed search leaves the lists as they
                // were when the exception was raised.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Bases list visibility on the whole filtered set, not on the shown page. An empty result
        /// hides the list even if the shown list still has rows.
        /// </summary>
        private void IsClientMatterListVisibleCheckmethod()
        {
            if (ClientMatterMasterListTemp != null && ClientMatterMasterListTemp.Count > 0)
            {
                IsClientMatterListVisible = true;
            }
            else
            {
                IsClientMatterListVisible = false;
            }
        }

        /// <summary>
        /// Adds the next batch of up to 50 filtered records after the LoadedCount records already
        /// counted, then advances LoadedCount by the number actually added. For example, with 120
        /// filtered records and LoadedCount at 50, one click adds records 50 to 99 and sets
        /// LoadedCount to 100, and the button stays visible. The next click adds 20 records, sets
        /// LoadedCount to 120, and hides the button.
        /// </summary>
        private void ClientMatterLoadMoreClicked()
        {
            try
            {
                // If LoadedCount is larger than the filtered set, as it can be after a narrower
                // search, the click does nothing and the button state is unchanged.
                if(ClientMatterMasterListTemp.Count >= LoadedCount)
                {  
                    List<ClientMatter> results = ClientMatterMasterListTemp.Skip(LoadedCount).Take(50).ToList();
                    LoadedCount = LoadedCount + results.Count;

                    for (int index = 0; index < results.Count; index++)
                    {
                        // Items are appended to the existing ObservableCollection one at a time.
                        // The bound list grows in place through collection-change notifications
                        // rather than being rebuilt.
                        ClientMatterMasterShowedList.Add(results[index]);
                    }

                    // The button hides once every filtered record has been counted as loaded.
                    if (LoadedCount >= ClientMatterMasterListTemp.Count)
                    {
                        IsClientMatterLoadMoreVisible = false;
                    }
                    else
                    {
                        IsClientMatterLoadMoreVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Returns true for 50 or more records, matching the 50-record page size. A set of 49
        /// returns false, while a set of exactly 50 returns true, even if a load-more click would
        /// then add nothing.
        /// </summary>
        private bool CheckClientMatterLoadMoreVisibleMethod(ObservableCollection<ClientMatter> data)
        {
            if (data.Count >= 50)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Code-lookup counterpart of the client/matter check. The lookup list is shown only when
        /// CodeLookupMasterListTemp is non-null and holds at least one record.
        /// </summary>
        private void IsCodeLookupListVisibleCheckmethod()
        {
            if (CodeLookupMasterListTemp != null && CodeLookupMasterListTemp.Count > 0)
            {
                IsCodeLookupListVisible = true;
            }
            else
            {
                IsCodeLookupListVisible = false;
            }
        }
    } 
}
