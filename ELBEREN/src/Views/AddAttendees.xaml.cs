/*
 * Lets a user build the attendee list for a booking of a given resource by searching internal
 * colleagues and external visitors, then continuing or booking. The resource constructor wires the
 * list-selection and button handlers, adjusts the button layout from Shared.Instance settings, and
 * passes the resource to a view model from the service locator, which becomes the binding context.
 * Typing in either search box queries the view model once the text has at least three characters
 * and differs from the previous query. Picking a result adds it to ViewModel.SelectedAttendees,
 * subject to the participant limit rules in Shared.Instance. The selection handlers then reset the
 * search texts, the last-searched keywords and IsItemSeletedFromList, which the text-changed
 * handlers also read and clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAttendees: ContentPage
    {
        /// <summary>
        /// Assigned in the resource constructor and used as the binding context; every handler
        /// below reads and updates its SelectedAttendees collection.
        /// </summary>
        public AddAttendeesViewModel ViewModel { get; set; }
        /// <summary>
        /// Set to true at the end of a selection and set back to false at the end of every
        /// text-changed call, so it can only block the query for the single text change that
        /// follows a selection.
        /// </summary>
        private bool IsItemSeletedFromList { get; set; }
        private string SelecteduserName { get; set;}
        /// <summary>
        /// Last keyword sent to the internal search. Typing the same keyword again does not query a
        /// second time. A selection resets it to null, so the same word can be searched again
        /// afterwards.
        /// </summary>
        private string lastSearchedText { get; set; }
        /// <summary>
        /// Last keyword sent to the external search; it is handled the same way as
        /// lastSearchedText.
        /// </summary>
        private string lastSearchedExtText { get; set; }
        ResourceDetailViewModel ResourceDetailViewModel;
        public string btnRemoveText { get { return GeneralConstants.RemoveText; } }
        /// <summary>
        /// Results of the last internal search; IntColleagueList_ItemSelected looks up the tapped
        /// row here by AppUserId.
        /// </summary>
        List<SearchUser> userLists;

        /// <summary>
        /// Raw result of the last external search; its dicVisitor dictionary maps a visitor id to
        /// the name that is shown.
        /// </summary>
        ExternalUsers extUserLists;

        /// <summary>
        /// Rows built from dicVisitor and bound to ExtColleagueList.
        /// </summary>
        List<SelectedAttendeesList> extUserListstToBind = new List<SelectedAttendeesList>();
        public string btnCanelText { get { return GeneralConstants.CANCEL; } }
        /// <summary>
        /// Only sets the keyboard mode and does not call InitializeComponent, so the named controls
        /// exist only when the page is created through the resource constructor.
        /// </summary>
        public AddAttendees()
        {
            // Pan makes the Android window shift up when the soft keyboard opens, instead of
            // resizing, so the search fields stay visible.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
        }

        public AddAttendees(Resource resourceDetail) : this()
        {
            // Must run before any named control (colleaguePanel, the lists, the buttons) is
            // touched below, because those fields are created here.
            InitializeComponent();
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);

            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
            colleaguePanel.IsVisible = true;

            IntColleagueList.ItemSelected += IntColleagueList_ItemSelected;
            ExtColleagueList.ItemSelected += ExtColleagueList_ItemSelected;


            // Each button's handler is wrapped in a SingleClick instance, and that wrapper's Click
            // method is what gets attached to the event.
            btnService.Clicked += new SingleClick(Service_Clicked).Click;
            btnContinue.Clicked += new SingleClick(Continue_Clicked).Click;
            btnAddExtUser.Clicked += new SingleClick(AddExtUser_Clicked).Click;
            btnAddExtUser1.Clicked += new SingleClick(AddExtUser1_Clicked).Click;

            // If it's the FPToMobile Service, change the Continue button to "Book"
            if (Shared.Instance.IsFPToMobileServices)
            {
                btnContinue.Text = GeneralConstants.BOOK;
            }
            // The null checks short-circuit from left to right, so AddOnCategories is read only
            // when AvailableServices exists. The service button is hidden when there are no add-on
            // categories at all.
            if (Shared.Instance.AvailableServices is null || Shared.Instance.AvailableServices.AddOnCategories is null || Shared.Instance.AvailableServices.AddOnCategories.Count() == 0)
            {
                btnService.IsVisible = false;
                // With the service button gone, Continue moves to row 1, column 0 and spans both
                // columns to fill the freed space.
                Grid.SetRow(btnContinue, 1);
                Grid.SetColumn(btnContinue, 0);
                Grid.SetColumnSpan(btnContinue, 2);
            }

            // One recognizer is shared by both cancel labels, so a tap on either one runs
            // OnCancelColleagueSearch.
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                OnCancelColleagueSearch();
            };
            lblCancelColleagueIntSearch.GestureRecognizers.Add(tapGestureRecognizer);
            lblCancelColleagueExtSearch.GestureRecognizers.Add(tapGestureRecognizer);

            // Resource is assigned before the view model becomes the binding context.
            ViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<AddAttendeesViewModel>();
            ViewModel.Resource = resourceDetail;

            BindingContext = ViewModel;
        }

        /// <summary>
        /// Opens the internal colleague search: it hides the external panel and the main form and
        /// shows the back button. If txtSearchIntColleague already holds text, the cancel label
        /// shows the remove text instead of its default.
        /// </summary>
        private void Search_Tapped(object sender, EventArgs e)
        {
            IntColleaguePanelDialog.IsVisible = true;
            ExtColleaguePanelDialog.IsVisible = false;
            searchForm.IsVisible = false;
            NavigationPage.SetHasBackButton(this, true);

            searchIntColleague.Focus();
            if (!string.IsNullOrWhiteSpace(txtSearchIntColleague.Text))
            {
                lblCancelColleagueIntSearch.Text = btnRemoveText;
            }
        }

        /// <summary>
        /// The external counterpart of Search_Tapped. When dynamic external search is turned off,
        /// the result list is replaced by the manual add layout straight away.
        /// </summary>
        private void SearchExt_Tapped(object sender, EventArgs e)
        {
            IntColleaguePanelDialog.IsVisible = false;
            ExtColleaguePanelDialog.IsVisible = true;
            searchForm.IsVisible = false;

            NavigationPage.SetHasBackButton(this, true);
            searchExtColleague.Focus();
            if (!string.IsNullOrWhiteSpace(txtSearchExtColleague.Text))
            {
                lblCancelColleagueExtSearch.Text = btnRemoveText;
            }
            if (Shared.Instance.IsDisableDynamicSearchExternalVisitors)
            {
                ExtColleagueList.IsVisible = false;
                ExtUserAddLayout.IsVisible = true;
            }
        }

        /// <summary>
        /// Queries only when the text has at least three characters, no selection has just been
        /// made, and the text differs from both SelecteduserName and the last query. For example,
        /// "an" clears the list, "ann" searches, and "ann" again leaves the current results alone.
        /// Every other case clears the list. Because the method is async void, exceptions are
        /// reported through Crashes.TrackError and swallowed here.
        /// </summary>
        private async void searchIntColleague_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {

                string keyword = searchIntColleague.Text;

                if (keyword != null && keyword.Length >= 3 && IsItemSeletedFromList == false && keyword != SelecteduserName && lastSearchedText != keyword)
                {
                    lastSearchedText = keyword;
                    SelecteduserName = "";
                    // The UI waits here without blocking; an empty or null result clears the list
                    // rather than leaving stale rows.
                    userLists = await ViewModel.SearchAppUser(keyword);
                    if (userLists is not null && userLists.Count > 0)
                    {
                        IntColleagueList.ItemsSource = userLists.ToList();
                    }
                    else
                    {
                        IntColleagueList.ItemsSource = null;
                    }
                }
                else
                {
                    IntColleagueList.ItemsSource = null;
                }

                if (keyword != null && keyword.Length == 0)
                {
                    IsItemSeletedFromList = false;
                }
                // The flag is cleared on every call whatever the branch, so only the text change
                // right after a selection sees it as true.
                IsItemSeletedFromList = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Works like the internal search, but the results come from a dictionary and an empty
        /// result switches the panel to manual entry.
        /// </summary>
        private async void searchExtColleague_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Dynamic search is off here; SearchExt_Tapped already shows the manual add layout
            // instead of the result list.
            if (Shared.Instance.IsDisableDynamicSearchExternalVisitors)
            {
                return;
            }
            try
            {
                // Visibility is reset on each keystroke before querying, so a panel left in
                // manual-add mode by an empty result goes back to the result list.
                stackExtUser1.IsVisible = true;
                ExtColleagueList.IsVisible = true;
                ExtUserAddLayout.IsVisible = false;
                string keyword = searchExtColleague.Text;

                if (keyword != null && keyword.Length >= 3 && IsItemSeletedFromList == false && keyword != SelecteduserName && lastSearchedExtText != keyword)
                {
                    lastSearchedExtText = keyword;
                    SelecteduserName = "";
                    extUserLists = await ViewModel.SearchExternalUsers(keyword);
                    if (extUserLists is not null && extUserLists.dicVisitor.Count > 0)
                    {
                        extUserListstToBind = new List<SelectedAttendeesList>();
                        // Each dictionary entry becomes one row: the key goes to Id, the value to
                        // FirstName, and the type is fixed to "Visitor".
                        foreach (KeyValuePair<string, string> item in extUserLists.dicVisitor)
                        {
                            extUserListstToBind.Add(new SelectedAttendeesList { Id = item.Key, FirstName = item.Value, UserType = "Visitor" });
                        }
                        ExtColleagueList.ItemsSource =extUserListstToBind.ToList();
                    }
                    else
                    {
                        // No matches: the list and stackExtUser1 are hidden and the add layout is
                        // shown, so the visitor can be entered by hand.
                        ExtColleagueList.ItemsSource = null;
                        ExtColleagueList.IsVisible = false;
                        ExtUserAddLayout.IsVisible = true;
                        stackExtUser1.IsVisible = false;
                    }
                }
                else
                {
                    ExtColleagueList.ItemsSource = null;
                }

                if (keyword != null && keyword.Length == 0)
                {
                    IsItemSeletedFromList = false;
                }
                IsItemSeletedFromList = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Adds the tapped internal user as an "AppUser" attendee, using the entry from userLists
        /// with the matching AppUserId. With NotMoreThanCovers on, a count at or above
        /// MaxParticipantCount only shows an alert: with a limit of "5" and 5 attendees, nothing is
        /// added. If only WarnIfMoreThanCovers is on, OK adds the user and Cancel does not. A
        /// non-numeric MaxParticipantCount makes Convert.ToInt32 throw, and the catch block handles
        /// it.
        /// </summary>
        private async void IntColleagueList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                SearchUser selectedItem = (SearchUser)e.SelectedItem;

                SearchUser selecteduser = userLists.Where(w => w.AppUserId == selectedItem.AppUserId).FirstOrDefault();


                // Creates the collection on first use so the Count and Add calls below have
                // something to work on.
                if (ViewModel.SelectedAttendees == null)
                {
                    ViewModel.SelectedAttendees = new System.Collections.ObjectModel.ObservableCollection<SelectedAttendeesList>();
                }

                if (ViewModel.SelectedAttendees.Count > 0)
                {
                    // Duplicates are matched on Id alone; an existing match only shows the
                    // "already exists" alert.
                    var existingAttendee = ViewModel.SelectedAttendees.Where(w => w.Id == selecteduser.AppUserId).FirstOrDefault();
                    if (existingAttendee == null)
                    {
                        if (ViewModel is not null && Shared.Instance.BRESetting.NotMoreThanCovers && !string.IsNullOrWhiteSpace(Shared.Instance.MaxParticipantCount) && ViewModel.SelectedAttendees.Count >= Convert.ToInt32(Shared.Instance.MaxParticipantCount))
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, string.Format(GeneralConstants.ATTENDEESHOULDNOTEXISTMESSAGE, Shared.Instance.MaxParticipantCount), MessageConstants.Alert_Ok);
                        }
                        else if (ViewModel is not null && Shared.Instance.BRESetting.NotMoreThanCovers == false && Shared.Instance.BRESetting.WarnIfMoreThanCovers && !string.IsNullOrWhiteSpace(Shared.Instance.MaxParticipantCount) && ViewModel.SelectedAttendees.Count >= Convert.ToInt32(Shared.Instance.MaxParticipantCount))
                        {
                            var res = await DisplayAlert(MessageConstants.Alert_Heading, string.Format(GeneralConstants.ATTENDEESHOULDNOTEXISTWARNINGMESSAGE, Shared.Instance.MaxParticipantCount), MessageConstants.Alert_Ok, MessageConstants.Alert_Cancel);
                            if (res)
                            {
                                ViewModel.SelectedAttendees.Add(new SelectedAttendeesList { Id = selecteduser.AppUserId, FirstName = selecteduser.DisplayValue, UserType = "AppUser" });
                            }
                        }
                        else
                        {
                            ViewModel.SelectedAttendees.Add(new SelectedAttendeesList { Id = selecteduser.AppUserId, FirstName = selecteduser.DisplayValue, UserType = "AppUser" });
                        }
                    }
                    else
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Selectedcontactalreadyexists, MessageConstants.Alert_Ok);
                    }
                }
                else
                {
                    // An empty collection skips the duplicate check, but the same limit rules
                    // still apply (for example a limit of "0").
                    if (ViewModel is not null && Shared.Instance.BRESetting.NotMoreThanCovers && !string.IsNullOrWhiteSpace(Shared.Instance.MaxParticipantCount) && ViewModel.SelectedAttendees.Count >= Convert.ToInt32(Shared.Instance.MaxParticipantCount))
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, string.Format(GeneralConstants.ATTENDEESHOULDNOTEXISTMESSAGE, Shared.Instance.MaxParticipantCount), MessageConstants.Alert_Ok);
                    }
                    else if (ViewModel is not null && Shared.Instance.BRESetting.NotMoreThanCovers == false && Shared.Instance.BRESetting.WarnIfMoreThanCovers && !string.IsNullOrWhiteSpace(Shared.Instance.MaxParticipantCount) && ViewModel.SelectedAttendees.Count >= Convert.ToInt32(Shared.Instance.MaxParticipantCount))
                    {
                        var res = await DisplayAlert(MessageConstants.Alert_Heading, string.Format(GeneralConstants.ATTENDEESHOULDNOTEXISTWARNINGMESSAGE, Shared.Instance.MaxParticipantCount), MessageConstants.Alert_Ok, MessageConstants.Alert_Cancel);
                        if (res)
                        {
                            ViewModel.SelectedAttendees.Add(new SelectedAttendeesList { Id = selecteduser.AppUserId, FirstName = selecteduser.DisplayValue, UserType = "AppUser" });
                        }
                    }
                    else
                    {
                        ViewModel.SelectedAttendees.Add(new SelectedAttendeesList { Id = selecteduser.AppUserId, FirstName = selecteduser.DisplayValue, UserType = "AppUser" });
                    }
                }
                // Runs for every outcome, whether added, refused or a duplicate: both search boxes
                // are cleared, the last-searched keywords are reset, and the search panel is
                // closed.
                txtSearchIntColleague.Text = "";
                txtSearchExtColleague.Text = "";
                searchIntColleague.Text = "";
                searchExtColleague.Text = "";
                IsItemSeletedFromList = true;
                SelecteduserName = "";
                SelecteduserName = "";
                lastSearchedText = null;
                lastSearchedExtText = null;
                OnCancelColleagueSearch();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Adds the tapped row object itself, already typed "Visitor", under the same limit rules
        /// as the internal list.
        /// </summary>
        private async void ExtColleagueList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                SelectedAttendeesList selectedItem = (SelectedAttendeesList)e.SelectedItem;

                if (ViewModel.SelectedAttendees == null)
                {
                    ViewModel.SelectedAttendees = new System.Collections.ObjectModel.ObservableCollection<SelectedAttendeesList>();
                }

                if (ViewModel.SelectedAttendees.Count > 0)
                {
                    var existingAttendee = ViewModel.SelectedAttendees.Where(w => w.Id == selectedItem.Id).FirstOrDefault();

                    // An Id that is already selected adds nothing and shows no alert, but the
                    // reset below still runs.
                    if (existingAttendee == null)
                    {
                        if (ViewModel is not null && Shared.Instance.BRESetting.NotMoreThanCovers && !string.IsNullOrWhiteSpace(Shared.Instance.MaxParticipantCount) && ViewModel.SelectedAttendees.Count >= Convert.ToInt32(Shared.Instance.MaxParticipantCount))
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, string.Format(GeneralConstants.ATTENDEESHOULDNOTEXISTMESSAGE, Shared.Instance.MaxParticipantCount), MessageConstants.Alert_Ok);
                            // A hard-limit refusal returns before the reset, so the search panel
                            // and its text stay as they were.
                            return;
                        }
                        else if (ViewModel is not null && Shared.Instance.BRESetting.NotMoreThanCovers == false && Shared.Instance.BRESetting.WarnIfMoreThanCovers && !string.IsNullOrWhiteSpace(Shared.Instance.MaxParticipantCount) && ViewModel.SelectedAttendees.Count >= Convert.ToInt32(Shared.Instance.MaxParticipantCount))
                        {
                            var res = await DisplayAlert(MessageConstants.Alert_Heading, string.Format(GeneralConstants.ATTENDEESHOULDNOTEXISTWARNINGMESSAGE, Shared.Instance.MaxParticipantCount), MessageConstants.Alert_Ok, MessageConstants.Alert_Cancel);
                            if (res)
                            {
                                ViewModel.SelectedAttendees.Add(selectedItem);
                            }
                        }
                        else
                        {
                            ViewModel.SelectedAttendees.Add(selectedItem);
                        }
                    }
                }
                else
                {
                    if (ViewModel is not null && Shared.Instance.BRESetting.NotMoreThanCovers && !string.IsNullOrWhiteSpace(Shared.Instance.MaxParticipantCount) && ViewModel.SelectedAttendees.Count >= Convert.ToInt32(Shared.Instance.MaxParticipantCount))
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, string.Format(GeneralConstants.ATTENDEESHOULDNOTEXISTMESSAGE, Shared.Instance.MaxParticipantCount), MessageConstants.Alert_Ok);
                        // Same early return as in the non-empty branch, for the case of an empty
                        // collection.
                        return;
                    }
                    else if (ViewModel is not null && Shared.Instance.BRESetting.NotMoreThanCovers == false && Shared.Instance.BRESetting.WarnIfMoreThanCovers && !string.IsNullOrWhiteSpace(Shared.Instance.MaxParticipantCount) && ViewModel.SelectedAttendees.Count >= Convert.ToInt32(Shared.Instance.MaxParticipantCount))
                    {
                        var res = await DisplayAlert(MessageConstants.Alert_Heading, string.Format(GeneralConstants.ATTENDEESHOULDNOTEXISTWARNINGMESSAGE, Shared.Instance.MaxParticipantCount), MessageConstants.Alert_Ok, MessageConstants.Alert_Cancel);
                        if (res)
                        {
                            ViewModel.SelectedAttendees.Add(selectedItem);
                        }
                    }
                    else
                    {
                        ViewModel.SelectedAttendees.Add(selectedItem);
                    }
                }

                // Runs after an add, a declined warning or an existing Id, clearing the searches
                // and closing the panel the same way as the internal selection.
                txtSearchIntColleague.Text = "";
                txtSearchExtColleague.Text = "";
                searchIntColleague.Text = "";
                searchExtColleague.Text = "";
                IsItemSeletedFromList = true;
                SelecteduserName = "";
                SelecteduserName = "";
                lastSearchedText = null;
                lastSearchedExtText = null;
                OnCancelColleagueSearch();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// While either search panel is open, the back button closes that panel instead of leaving
        /// the page; returning true marks the press as handled.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Trap hardware back button for Android
            if (IntColleaguePanelDialog.IsVisible || ExtColleaguePanelDialog.IsVisible)
            {
                OnCancelColleagueSearch();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
