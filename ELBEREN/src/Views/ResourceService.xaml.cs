/*
 * Shows the add-on services for a resource during booking and moves the user on to the attendee
 * step. Every constructor first chains to the parameterless one, which sets up the buttons by web
 * app version and language. Then either the new-booking or the edit constructor loads a
 * ServicesViewModel and starts a background task that reads a global setting, fetches the services
 * and switches back to the main thread to set button visibility. The attendee handler reconciles
 * the resource's setup and breakdown minutes with the selected add-ons, checks stock and hands the
 * selection to the next page through Shared.Instance. That singleton is the shared state all these
 * steps read and write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ELBEREN.ViewModels;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using ELBEREN.Utilities;
using Version = System.Version;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResourceService : ContentPage
    {
        /// <summary>
        /// Set only by the two constructors that take a Resource, from the service locator. Until
        /// then it is null, and the event handlers below dereference it.
        /// </summary>
        private ServicesViewModel viewModel;
        private ResourceDetailViewModel ResourceDetailViewModel;
        /// <summary>
        /// Replaced in the edit constructor by the item being edited; the new-booking path keeps
        /// this empty instance.
        /// </summary>
        readonly ResourceItem _resourceItem = new ResourceItem();
        public Version Currentversion { get; set; }
        public Version BaseVersion6740 { get; set; }
        public ELBEREN.Models.HybridWebViewModels.FloorPlanToMobile floorPlanToMobile;
        public ResourceService()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
            btnContinue.Clicked += new SingleClick(Continue_Clicked).Click;
            // System.Version throws on a null or malformed string, and this constructor has no try
            // block. A failure here therefore reaches whoever creates the page, including through
            // the chained constructors, which call this() before their own try.
            Currentversion = new Version(Shared.Instance.WebAppVersion);
            BaseVersion6740 = new Version(GeneralConstants.WebAppVersion6740);
            // Below the version set by WebAppVersion6740, the attendees button is hidden and
            // Continue moves to row 2, column 0 to take its place.
            if (Currentversion < BaseVersion6740)
            {
                btnAttendees.IsVisible = false;
                Grid.SetRow(btnContinue, 2);
                Grid.SetColumn(btnContinue, 0);
            }

            //To fit long text fontsize and multiline for german language
            string languageCode = Shared.Instance.User.LanguagePreference.ToLower();
            // The preference is lowercased first, so a value such as "de-DE" matches "de-de" and
            // the time labels get smaller fonts to fit longer German text.
            if (languageCode.Equals("de-at") || languageCode.Equals("de-de") || languageCode.Equals("de-ch"))
            {
                StartTimeUpdated.FontSize = 12;
                StartEndTimeHifen.FontSize = 11;
                EndTimeUpdated.FontSize = 12;
            }

            btnAttendees.Clicked += new SingleClick(Attendees_Clicked).Click;
        }
        /// <summary>
        /// Builds the page for a new booking of resourceDetail, or for one coming from My Bookings.
        /// </summary>
        public ResourceService(Resource resourceDetail) : this()
        {
            try
            {
                viewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ServicesViewModel>();
                viewModel.Resource = resourceDetail;
                // The long-format date must be set before BindingContext is assigned so that the
                // first binding pass already shows it.
                viewModel.BookingDateLongFormat = viewModel.GetLongFormatDate(resourceDetail.BookingDate);
                // When both entry flags are set, the floor-plan flag wins and the button shows
                // BookText; when neither is set, the button keeps its original text.
                if (Shared.Instance.IsFPToMobileServices)
                {
                    btnContinue.Text = viewModel.BookText;
                }
                else if (Shared.Instance.IsMyBookingsToServices)
                {
                    btnContinue.Text = viewModel.Save;
                }
                BindingContext = viewModel;
                // The capacity section follows the resource's own AllowParticipants flag. The
                // attendees button is decided separately from Shared.Instance.IsAllowParticipants
                // after loading.
                capacityLayout.IsVisible = resourceDetail.AllowParticipants;

                //for text translation
                string languageCode = Shared.Instance.User.LanguagePreference.ToLower();
                if (languageCode == "pl-pl")
                {
                    GetPageTitle();
                }
                else if (languageCode.Equals("de-at") || languageCode.Equals("de-de") || languageCode.Equals("de-ch"))
                {
                    StartTimeUpdated.FontSize = 12;
                    StartEndTimeHifen.FontSize = 11;
                    EndTimeUpdated.FontSize = 12;
                }
                // The task is not awaited, so the constructor returns before services load. The
                // surrounding catch only covers scheduling it, not exceptions thrown inside the
                // task.
                Task.Run(async () =>
                {
                    // Cached globally, which lets later views read whether add-on prices are
                    // displayed.
                    Shared.Instance.ShowAddonPrice = Convert.ToBoolean(AppSettingHelper.GetGlobalSettingValueByKey("Mobile_DisplayAddOnPrice"));

                    // With no BookingId this is a new booking. Available services are cleared, the
                    // resource is blocked, and then its automatic add-ons are fetched, in that
                    // order.
                    if (string.IsNullOrWhiteSpace(Shared.Instance.BookingId))
                    {
                        Shared.Instance.AvailableServices = null;
                        await viewModel.BlockResource();
                        await viewModel.CheckAndGetResourceAutoAddons(resourceDetail.ResourceId);
                    }

                    //Show the Add/invite participants button based on resource type setting
                    if (Shared.Instance.FloorPlanToMobile != null &&
                        !string.IsNullOrEmpty(Shared.Instance.FloorPlanToMobile.PropertyId) &&
                        !string.IsNullOrEmpty(Shared.Instance.FloorPlanToMobile.ResourceTypeId))
                    {
                        // Looks up the resource type named by the floor-plan data. If the list is
                        // empty or has no matching id, IsAllowParticipants keeps whatever value it
                        // already had.
                        var resourceTypeList = await viewModel.GetResourceTypes(Shared.Instance.FloorPlanToMobile.PropertyId);
                        if (resourceTypeList != null && resourceTypeList.Any())
                        {
                            var resourceType = resourceTypeList.FirstOrDefault(x => x.ResourceTypeId == Shared.Instance.FloorPlanToMobile.ResourceTypeId);
                            if (resourceType != null)
                            {
                                Shared.Instance.IsAllowParticipants = resourceType.AllowParticipants;
                            }
                        }
                    }
                    // GetServices returns whether Continue should be shown. It runs after the
                    // participant flag is settled so both are applied together below.
                    var isContinueVisible = await viewModel.GetServices();
                    // Control properties must change on the UI thread; this task runs on a
                    // thread-pool thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!Shared.Instance.IsAllowParticipants)
                        {
                            btnAttendees.IsVisible = false;
                            Grid.SetRow(btnContinue, 2);
                            Grid.SetColumn(btnContinue, 0);
                        }
                        btnContinue.IsVisible = isContinueVisible;
                    });
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Builds the page for editing an existing booked item. Services come from GetEditServices
        /// for that item instead of the new-booking lookups.
        /// </summary>
        public ResourceService(Resource resourceDetail, ResourceItem resourceItem) : this()
        {
            try
            {
                viewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ServicesViewModel>();
                // From AppVersion_V9100 on, the resource takes its start and end times from the
                // property times stored in Shared.Instance. Older or empty versions keep the times
                // already on resourceDetail.
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    var currentVersion = new Version(Shared.Instance.WebAppVersion);
                    var baseVersion = new Version(GeneralConstants.AppVersion_V9100);
                    if (currentVersion >= baseVersion)
                    {
                        resourceDetail.StartTimeUpdated = Shared.Instance.SelectedPropertyStartTime;
                        resourceDetail.EndTimeUpdated = Shared.Instance.SelectedPropertyEndTime;
                    }
                }
                viewModel.Resource = resourceDetail;
                viewModel.BookingDateLongFormat = viewModel.GetLongFormatDate(resourceDetail.BookingDate);

                // Allowed despite readonly because it is inside a constructor.
                _resourceItem = resourceItem;
                Shared.Instance.SelectedResourceItem = resourceItem;
                if (Shared.Instance.IsFPToMobileServices)
                {
                    btnContinue.Text = viewModel.BookText;
                }
                // In edit mode capacity visibility comes from the booked item, not from
                // resourceDetail.
                capacityLayout.IsVisible = resourceItem.AllowParticipants;

                BindingContext = viewModel;
                Task.Run(async () =>
                {
                    Shared.Instance.ShowAddonPrice = Convert.ToBoolean(AppSettingHelper.GetGlobalSettingValueByKey("Mobile_DisplayAddOnPrice"));

                    var isContinueVisible = await viewModel.GetEditServices(resourceItem);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The attendees button is always hidden when editing, whatever the
                        // participant settings are.
                        btnAttendees.IsVisible = false;
                        Grid.SetRow(btnContinue, 2);
                        Grid.SetColumn(btnContinue, 0);
                        btnContinue.IsVisible = isContinueVisible;
                    });
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }


        /// <summary>
        /// From AppVersion_V8200 on, and only once per flow, this removes the page directly beneath
        /// this one from the stack. For example, with [A, B, C, this] the count is 4, so index 2
        /// (C) is removed and IsChargeBackFPToMobileServices becomes true. Later appearances then
        /// skip the step. With only two pages the index is 0, which is never removed.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    var currentVersion = new Version(Shared.Instance.WebAppVersion);
                    var baseVersion = new Version(GeneralConstants.AppVersion_V8200);
                    if (currentVersion >= baseVersion && !Shared.Instance.IsChargeBackFPToMobileServices)
                    {
                        var navigationIndex = 0;
                        List<Page> navigationListpages = Navigation.NavigationStack.ToList();
                        if (navigationListpages != null && navigationListpages.Any())
                        {
                            for (int i = 0; i < navigationListpages.Count; i++)
                            {
                                navigationIndex = navigationListpages.Count - 2;
                                if (navigationIndex > 0)
                                {
                                    if (navigationIndex == i)
                                    {
                                        Navigation.RemovePage(navigationListpages[i]);
                                        Shared.Instance.IsChargeBackFPToMobileServices = true;
                                    }
                                }
                            }
                        }
                    }
                    // base.OnAppearing is reached only when WebAppVersion is non-empty and no
                    // exception occurred.
                    base.OnAppearing();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Clearing the selection stops rows from staying highlighted, so the same row can be
        /// tapped again.
        /// </summary>
        private void AddonList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            AddonList.SelectedItem = null;
        }

        /// <summary>
        /// Does nothing unless the user may book add-ons. Otherwise it either validates the chosen
        /// add-ons or confirms proceeding without them, then opens AddAttendees.
        /// </summary>
        private async void Attendees_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (Shared.Instance.User.CanBookAddon)
                {
                    // Flattens the category groups into the selected add-ons. This is a deferred
                    // query, so every later Count, Min, Max, Join or reader of
                    // Shared.Instance.Addons re-reads the current selection.
                    var selectedAddons = viewModel.Addons.SelectMany(g => g.Where(a => a.IsSelected));
                    if (selectedAddons.Count() > 0)
                    {
                        //Get start of setup time for resource
                        var resourceStartTime = Shared.Instance.SearchCriteria.StartTime.Add(new TimeSpan(0, -viewModel.Resource.Setup.GetValueOrDefault(), 0));
                        //Get end of breakdown time for resource
                        var resourceEndTime = Shared.Instance.SearchCriteria.EndTime.Add(new TimeSpan(0, viewModel.Resource.Breakdown.GetValueOrDefault(), 0));

                        //Get start of setup time for resource
                        var earliestResourceSetupTime = selectedAddons.Min(a => a.StartTime.Add(new TimeSpan(0, -a.Setup.GetValueOrDefault(), 0)));

                        //Check and update setup time
                        bool isUpdated = false;
                        // Setup is widened so that it covers the earliest add-on. For example, a
                        // search starting at 10:00 with 15 setup minutes gives 9:45. An add-on at
                        // 9:30 with 30 setup minutes needs 9:00, so Setup grows by 45 to 60.
                        if (earliestResourceSetupTime < resourceStartTime)
                        {
                            // The values are times of day, so the difference is in whole minutes.
                            // The cast truncates any fractional minute.
                            viewModel.Resource.Setup += (int)(resourceStartTime.TotalMinutes - earliestResourceSetupTime.TotalMinutes);
                            isUpdated = true;
                        }

                        //Get end of breakdown time for resource
                        var latestResourceBreakTime = selectedAddons.Max(a => a.EndTime.Add(new TimeSpan(0, a.Breakdown.GetValueOrDefault(), 0)));

                        //Check and update breakdown time
                        if (latestResourceBreakTime > resourceEndTime)
                        {
                            // The mirror of the setup case. A search ending at 12:00 with 10
                            // breakdown minutes gives 12:10; an add-on ending at 12:00 with 20
                            // breakdown minutes needs 12:20, so Breakdown grows by 10.
                            viewModel.Resource.Breakdown += (int)(latestResourceBreakTime.TotalMinutes - resourceEndTime.TotalMinutes);
                            isUpdated = true;
                        }

                        //Show warning if updated
                        if (isUpdated)
                        {
                            // The adjustment is already applied. The alert only informs the user
                            // and offers no way to cancel it.
                            await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Service_WarnSetUpBreakDownTime, MessageConstants.Alert_Ok);
                        }

                        //Check stock
                        var outOfStock = await viewModel.CheckInventory();
                        // Out-of-stock keys are add-on ids. They are matched back to the selected
                        // add-ons to list each name once, separated by a comma and a new line. The
                        // return keeps the user on this page.
                        if (outOfStock != null && outOfStock.Count > 0)
                        {
                            //Get addon list as comma separated
                            var addonList = outOfStock.Join(selectedAddons, s => s.Key, a => a.AddOnId,
                                         (s, a) => a.AddOnName).Distinct().Aggregate((a1, a2) => a1 + "," + Environment.NewLine + a2);
                            await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Service_OutOfStock + Environment.NewLine +
                                               addonList, MessageConstants.Alert_Ok);
                            return;
                        }
                        // AddAttendees reads the chosen add-ons from this shared property.
                        Shared.Instance.Addons = selectedAddons;

                        if (Shared.Instance.IsFPToMobileServices)
                        {
                            await Navigation.PushAsync(new AddAttendees(viewModel.Resource));
                        }
                        else
                        {
                            await Navigation.PushAsync(new AddAttendees(viewModel.Resource));
                        }

                    }
                    else
                    {
                        // When the view model reported that no services exist, the user goes on
                        // without being asked and any earlier add-on selection is cleared.
                        if (!string.IsNullOrEmpty(viewModel.CustomeMessage) &&
                            viewModel.CustomeMessage == MessageConstants.Service_NoRecordFound)
                        {
                            //Cleanup
                            Shared.Instance.Addons = null;
                            if (Shared.Instance.IsFPToMobileServices)
                            {
                                await Navigation.PushAsync(new AddAttendees(viewModel.Resource));
                            }
                            else
                            {
                                await Navigation.PushAsync(new AddAttendees(viewModel.Resource));
                            }
                        }
                        else
                        {
                            // Continue returns true and proceeds with no add-ons; Cancel leaves
                            // the user on this page.
                            bool isApproved = await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Service_SelectAddon, MessageConstants.Alert_Continue, MessageConstants.Alert_Cancel);
                            if (isApproved)
                            {
                                //Cleanup
                                Shared.Instance.Addons = null;
                                if (Shared.Instance.IsFPToMobileServices)
                                {
                                    await Navigation.PushAsync(new AddAttendees(viewModel.Resource));
                                }
                                else
                                {
                                    await Navigation.PushAsync(new AddAttendees(viewModel.Resource));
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
        }

        public void OnNotes(object sender, EventArgs e)
        {
            // The handler expects a MenuItem. Its CommandParameter is shown as the note text, and
            // a non-string parameter gives an empty message.
            var item = (MenuItem)sender;
            DisplayAlert("Notes:", item.CommandParameter as string, MessageConstants.Alert_Ok);
        }

        public async void OnDetail(object sender, EventArgs e)
        {
            try
            {
                var item = (MenuItem)sender;
                // The detail page gets a fresh view model carrying the current resource and the
                // add-on attached to the tapped menu item.
                var detailViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ServiceDetailViewModel>();
                detailViewModel.Resource = viewModel.Resource;
                detailViewModel.Addon = item.CommandParameter as ResourceAddon;
                await Navigation.PushAsync(new ServiceDetail(detailViewModel));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void OnDuplicate(object sender, EventArgs e)
        {
            try
            {
                var item = (MenuItem)sender;
                // Clones the tapped add-on and finds the group with the same category and
                // subcategory. First throws if no group matches, and that exception is tracked
                // below.
                var dupAddon = (item.CommandParameter as ResourceAddon).Clone() as ResourceAddon;
                var categoryList = viewModel.Addons.First(c => c.CategoryId == dupAddon.CategoryId && c.SubCategoryId == dupAddon.SubCategoryId);
                int index = categoryList.IndexOf(item.CommandParameter as ResourceAddon);
                // Inserting at the original's index puts the copy directly above it. If the
                // original is not found, IndexOf returns -1, Insert throws, and the catch tracks
                // it.
                categoryList.Insert(index, dupAddon);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
