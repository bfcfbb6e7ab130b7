/*
 * Shows the user's bookings from a view model obtained through the service locator, opens a
 * booking's details when a row is tapped, and adds more rows to the grouped list on request. A tap
 * fetches the full booking and copies its type, title, notes and add-ons into the shared singleton
 * before it pushes the details page. OnAppearing clears those same shared values each time the
 * page shows. Taps that come less than one second after the previous one are ignored. Load-more
 * moves the next ten items of BookingLists into the Temp collections and advances
 * LoadonDemandCount.
 */
using System;
using ELBEREN.Utilities;
using CommonServiceLocator;
using ELBEREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Unity;
using ELBEREN.Models.Booking;
using System.Collections.Generic;
using ELBEREN.Models;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Contracts;
using Version = System.Version;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyBookings : ContentPage
    {

        private MyBookingsViewModel viewModel = null;
        /// <summary>
        /// Minimum gap between handled taps: one second.
        /// </summary>
        private readonly TimeSpan minTapInterval = new TimeSpan(0, 0, 1);
        /// <summary>
        /// Starts at default(DateTime), so the first tap is always far more than one second later
        /// and gets handled.
        /// </summary>
        private DateTime lastTapTimestamp;
        public MyBookings()
        {

            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
            viewModel = ServiceLocator.Current.GetInstance<MyBookingsViewModel>();
            ListView eventListView = new ListView(ListViewCachingStrategy.RecycleElement);
            BindingContext = viewModel;
        }

        async void BookingList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The time used for the tap check is UTC converted to the user's time zone, and it is
            // also stored in shared state.
            Models.Shared.Instance.UserSpecificDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Models.Shared.Instance.UserSpecificTimeZone).Item1;
            DateTime now = Models.Shared.Instance.UserSpecificDateTime;
            // A rejected tap still moves the timestamp. For example, with a handled tap at 0.0s,
            // taps at 0.5s and 1.2s are both rejected (1.2 - 0.5 = 0.7), and a tap at 2.3s is
            // handled.
            if (now - lastTapTimestamp < minTapInterval)
            {
                lastTapTimestamp = now;
                return;
            }
            try
            {
                if (BookingList.SelectedItem != null)
                {
                    ResourceItem selectedResource = BookingList.SelectedItem as ResourceItem;
                    string languagePreference = Models.Shared.Instance.User.LanguagePreference.ToLower();
                    // Setting this to null raises ItemSelected again with no selection, and the
                    // null check above skips that call.
                    BookingList.SelectedItem = null;
                    var bookingDetailsVM = ServiceLocator.Current.GetInstance<BookingDetailsViewModel>();
                    Models.Shared.Instance.SelectedResourceBookingId = selectedResource.BookingId;
                    // Loads the single complete record for this booking and resource.
                    var resourceData = await viewModel.GetBookingDetails(selectedResource.BookingId, selectedResource.ResourceId); // Fetching individual record to show complete details on details view.
                    // A null result or a blank BookingId counts as not found and shows the alert
                    // below.
                    if (resourceData != null && !string.IsNullOrWhiteSpace(resourceData.BookingId))
                    {
                        // EditSelectedAddonsData is rebuilt only when add-ons exist. Otherwise it
                        // keeps the null that OnAppearing set.
                        if (resourceData.AddOns != null)
                        {
                            Models.Shared.Instance.EditSelectedAddonsData = new List<EditSelectedAddonModel>();
                            foreach (var i in resourceData.AddOns)
                            {
                                Models.Shared.Instance.EditSelectedAddonsData.Add(new EditSelectedAddonModel
                                {
                                    ResourceTypeId = i.ResourceTypeId,
                                    Price = i.Price
                                });

                            }
                        }
                        // These shared values describe the opened booking. OnAppearing resets them
                        // when this page shows again.
                        Models.Shared.Instance.SelectedResourceBookingTypeId = resourceData.BookingTypeId;
                        Models.Shared.Instance.AvailableResourceSelected = false;
                        Models.Shared.Instance.EditBookingTitle = resourceData.BookingTitle;
                        Models.Shared.Instance.EditBookingNotes = resourceData.BookingNotes;
                        Models.Shared.Instance.IsEditBooking = true;

                        // The Version constructor throws on text that is not dotted numbers. That
                        // exception reaches the catch below and is only tracked.
                        if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.WebAppVersion))
                        {
                            Version apiVersion = new Version(Models.Shared.Instance.WebAppVersion);

                            Version propertyTimeZoneVersion = new Version(GeneralConstants.AppVersion_V9100);

                            // Version compares each part as a number, so 1.10 counts as newer than
                            // 1.9, which a string comparison would get wrong.
                            if (apiVersion >= propertyTimeZoneVersion)
                            {
                                Models.Shared.Instance.SelectedPropertyTimeZoneId = resourceData.TimeZoneGMT;
                                // Removes setup time from the padded start. For example, a padded
                                // start of 9:30 with SetupTime 15 gives 9:45.
                                resourceData.ForcheckingPastStartDateTime = selectedResource.StartWithSetUpTime.AddMinutes(selectedResource.SetupTime);
                                // Removes breakdown time from the padded finish. For example, a
                                // padded finish of 11:00 with BreakdownTime 30 gives 10:30.
                                resourceData.ForcheckingPastEndDateTime = selectedResource.FinishWithBreakDownTime.AddMinutes(-selectedResource.BreakdownTime);
                            }
                        }
                    Models.Shared.Instance.AvailableResourceSelected = false;
                        // The cache clearing is queued on the main thread and not awaited, so
                        // navigation does not wait for it. Any failure inside it is swallowed.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                await FFImageLoading.ImageService.Instance.InvalidateCacheAsync(FFImageLoading.Cache.CacheType.All);
                            }
                            catch (Exception exc)
                            {

                            }
                        });

                        // The details page receives the fetched record, including the past-check
                        // times set above.
                        await Navigation.PushAsync(new BookingDetails(resourceData));
                    }
                    else
                    {
                        await DisplayAlert(MessageConstants.Error_Heading, MessageConstants.BookingNotFound, MessageConstants.Alert_Ok);
                    }
                }
                // Also runs when nothing was selected, so the list always ends with no selection.
                BookingList.SelectedItem = null;
            }
            catch (Exception exc)
            {
                // Failures are only reported to App Center and the user sees no alert.
                Crashes.TrackError(exc, null);
            }
            finally
            {
                // Handled taps also set the timestamp, so the next tap must be at least a second
                // later.
                lastTapTimestamp = now;
            }
        }


        private async void loadMore_Clicked(object sender, EventArgs e)
        {
            try
            {

                // This runs only when data is loaded and more bookings exist than are currently
                // shown.
                if (viewModel != null && viewModel.GroupedResources != null && viewModel.GroupedResources.Any() && viewModel.BookingLists != null && viewModel.BookingLists.Any() && viewModel.BookingLists.Count() > viewModel.LoadonDemandCount)
                {
                    // Takes the next page of ten. For example, with 25 bookings and a count of 10,
                    // it takes items 11 through 20. The query is lazy and runs once for each loop
                    // below.
                    IEnumerable<ResourceItem> resources = viewModel.BookingLists.Skip(viewModel.LoadonDemandCount).Take(10);

                    //-------------------------work 1.To add to do the next record.
                    foreach (ResourceItem resource in resources)
                    {
                        viewModel.BookingListsTemp.Add(resource);
                    }
                    //------------------------work 2: To add that records to grouped listiview  

                    foreach (ResourceItem resource in resources)
                    {
                        // Rows are grouped by StartDateLongFormat. An item joins an existing day
                        // group, or a new group is created for its date with DayOfWeek as well.
                        GroupedResourceItem groupedItem = viewModel.GroupedResourcesTemp.
                            FirstOrDefault(g => g.StartDateLongFormat == resource.StartDateLongFormat);

                        if (groupedItem != null)
                            groupedItem.Add(resource);
                        else
                        {
                            GroupedResourceItem group = new GroupedResourceItem(resource.StartDateLongFormat, resource.DayOfWeek, new List<ResourceItem> { resource });
                            viewModel.GroupedResourcesTemp.Add(group);
                        }
                    }



                    // Following the example above, the count becomes 20 and 25 > 20 keeps
                    // IsLoadmore true. The next click raises the count to 30 and sets it false.
                    viewModel.LoadonDemandCount = viewModel.LoadonDemandCount + 10;
                    if (viewModel.BookingLists.Count() > viewModel.LoadonDemandCount)
                    {
                        viewModel.IsLoadmore = true;
                    }
                    else
                    {
                        viewModel.IsLoadmore = false;
                    }
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc, null);
            }

        }

        /// <summary>
        /// Clears the edit state left over from opening a booking, so a new selection starts from
        /// empty values.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Models.Shared.Instance.EditSelectedAddonsData = null;
            Models.Shared.Instance.IsEditBooking = false;
            Models.Shared.Instance.EditSelectedAddonsData = null;
            Models.Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking = false;
            Models.Shared.Instance.SelectedResourceBookingId = string.Empty;
            Models.Shared.Instance.SelectedResourceBookingTypeId = string.Empty;
            Models.Shared.Instance.EditBookingTitle = string.Empty;
            Models.Shared.Instance.EditBookingNotes = string.Empty;
            Models.Shared.Instance.FloorPlanToMobile = null;
        }

        /// <summary>
        /// Fetches the bookings into the view model. On failure it tracks the error and shows a
        /// generic error alert.
        /// </summary>
        async System.Threading.Tasks.Task LoadItems()
        {
            try
            {
                await viewModel.GetMyBookings();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, null);
                await DisplayAlert(MessageConstants.Error_Heading, MessageConstants.API_Internal_Error, MessageConstants.Alert_Ok);
            }
        }
    }
}
