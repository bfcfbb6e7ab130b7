/*
 * Code-behind for a page that lists available rooms or desks for the current search and lets the
 * user move the search window by an hour or a day. The constructor takes the view model from the
 * service locator, attaches it to the app-wide search criteria, shows either the room list or the
 * desk list, and may warn about a future-booking limit. Hour and day taps go through ChangeTime,
 * which checks the shifted window against the current local time. CommonHoursLogicMethod then
 * rewrites Shared.Instance.SearchCriteria and the view model's times, and the view model reloads
 * results.
 */
using CommonServiceLocator;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ELBEREN.Contracts;
using ELBEREN.CustomRenderers;
using ELBEREN.Models;
using ELBEREN.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using ELBEREN.Utilities;
using Version = System.Version;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvailableResource : ContentPage
    {
        public AvailableViewModel ViewModel { get; set; }
        /// <summary>
        /// Re-entry guard for ChangeTime: while one time change is running, further taps are
        /// ignored. Both the normal path and the catch block reset it.
        /// </summary>
        private bool isMultipleClick { get; set; }

        private readonly TimeSpan minTapInterval = new TimeSpan(0, 0, 1);
        private DateTime lastTapTimestamp;
        ELBEREN.ViewModels.ResourceDetailViewModel ResourceDetailViewModel = null;

        public AvailableResource()
        {
            InitializeComponent();
            // Rooms and desks each have their own list and cell factory. Only one list is visible,
            // chosen below from Shared.Instance.IsDesk.
            AvailableRoomView.ItemTemplate = new DataTemplate(CreateResourceCell);
            AvailableDeskView.ItemTemplate = new DataTemplate(CreateAvailableResourceCell);
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
            ViewModel = ServiceLocator.Current.GetInstance<AvailableViewModel>();
            // The view model works on the app-wide search criteria, which the time-shift methods
            // later update through Shared.Instance.
            ViewModel.SearchCriteria = Shared.Instance.SearchCriteria;

            ViewModel.BookingDateLongFormat = ViewModel.GetLongFormatDate(ViewModel.SearchCriteria.BookingDate);
            this.BindingContext = ViewModel;
            // Gives the view model a reference back to this page.
            ViewModel.View = this;

            if (Shared.Instance.IsDesk)
            {
                AvailableRoomView.IsVisible = false;
                AvailableDeskView.IsVisible = true;
            }
            else
            {
                AvailableRoomView.IsVisible = true;
                AvailableDeskView.IsVisible = false;
            }

            // The future-booking check runs only when the base version is V8 or later.
            if (Shared.Instance.IsBaseVersionEqualOrGreater_V8)
            {
                CheckFutureBkngRestrictionByResourceType();
            }
            
            var culture = Shared.Instance.User.LanguagePreference.ToLower();
            // For these three German cultures the start time, separator and end time labels get
            // smaller fonts.
            if (culture.Equals("de-at") || culture.Equals("de-de") || culture.Equals("de-ch"))
            {
                this.StartTimeUpdated.FontSize = 12;
                this.StartEndTimeHifen.FontSize = 11;
                this.EndTimeUpdated.FontSize = 12;
            }
            var filterTap = new TapGestureRecognizer();
            filterTap.Tapped += new EventHandler(new SingleClick(Filter_Clicked).Click);
            this.filter.GestureRecognizers.Add(filterTap);
        }
        /// <summary>
        /// Shows a warning only and does not stop the search. As an async void method, its
        /// exceptions are reported to Crashes here and never reach the constructor.
        /// </summary>
        private async void CheckFutureBkngRestrictionByResourceType()
        {
            try
            {
                if (!Shared.Instance.User.CanOverrideFutureBooking && Shared.Instance.BRESetting.FutureBookingRestriction)
                {
                    // Replaces the global FutureBookingDays with the limit set for the searched
                    // resource type, so the check below uses the per-type value.
                    Shared.Instance.BRESetting.FutureBookingDays = Convert.ToInt32(Shared.Instance.BRESetting.FutureBookingRestrictionList.FirstOrDefault(s => s.ResourceTypeId == Shared.Instance.SearchCriteria.ResourceTypeId).Value);
                }
                if (!Shared.Instance.User.CanOverrideFutureBooking && Shared.Instance.BRESetting.FutureBookingRestriction && Shared.Instance.BRESetting.FutureBookingDays > 0)
                {
                    // Example: today is the 10th and the limit is 7 days, so any booking date from
                    // the 17th onward raises the alert.
                    if (Shared.Instance.UserSpecificDateTime.Date.AddDays(Shared.Instance.BRESetting.FutureBookingDays) <= Shared.Instance.SearchCriteria.BookingDate)
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, string.Format(MessageConstants.Available_FutureBooking_Limit, Shared.Instance.BRESetting.FutureBookingDays), MessageConstants.Alert_Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async void AvailableRoomView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            await SelectedResourceItem((sender as ListView).SelectedItem as Resource);
        }

        private void StackLayout_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                // Cells can be reused with new data, so the old icons are cleared before the
                // current list of up to seven features is added.
                if ((sender as StackLayout).BindingContext != null)
                {
                    (sender as StackLayout).Children.Clear();
                    foreach (var feature in ((sender as StackLayout).BindingContext as List<FeatureIcon>).Take(7))
                    {
                        // A feature with no material icon name is shown as an image fetched from
                        // the API by its URL-encoded file name. Otherwise the name is used as a
                        // glyph in the Material font.
                        if(string.IsNullOrEmpty(feature.ResourceFeatureMaterialIconName))
                        (sender as StackLayout).Children.Add(new Image()
                        {
                            HeightRequest = 20,
                            WidthRequest = 20,
                            Aspect = Aspect.AspectFit,
                            Source = $"{Shared.Instance.ApiUrl}/api/Image/FeatureIcons/{WebUtility.UrlEncode(feature.ImageFileUrl)}",
                        });
                        else
                        {
                            (sender as StackLayout).Children.Add(new Label()
                            {
                                HeightRequest = 20,
                                WidthRequest = 20,
                                Text = feature.ResourceFeatureMaterialIconName,
                                FontFamily = "Material",
                            });
                        }
                            
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Accepts hours of ±1 or ±24. It checks that the shifted window is not in the past,
        /// applies the shift, then reloads availability. Invalid shifts show an alert and change
        /// nothing.
        /// </summary>
        private async Task ChangeTime(int hours)
        {
            try
            {
                if (!isMultipleClick)
                {
                    isMultipleClick = true;
                    // Falls back to UTC when no web app version is known. Otherwise the local time
                    // of the selected property, or of the user, is used depending on whether the
                    // version reaches V9100. A malformed version string makes the Version
                    // constructor throw, and the catch block handles it.
                    var datetime = DateTime.UtcNow;

                    if (!String.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                    {
                        Version ver1 = new Version(Shared.Instance.WebAppVersion);
                        Version ver2 = new Version(GeneralConstants.AppVersion_V9100);

                        if (ver1 >= ver2)
                            datetime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.SelectedPropertyTimeZone?.DisplayName).Item1;
                        else
                            datetime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                    }

                    // The current search window is built as full date-times and then shifted, so a
                    // shift that crosses midnight moves the date as well.
                    var startDateTime = Shared.Instance.SearchCriteria.BookingDate.Add(Shared.Instance.SearchCriteria.StartTime);
                    var endDateTime = Shared.Instance.SearchCriteria.BookingDate.Add(Shared.Instance.SearchCriteria.EndTime);
                    startDateTime = startDateTime.AddHours(hours);
                    endDateTime = endDateTime.AddHours(hours);

                    if (!Shared.Instance.IsHourextend)
                    {
                        // Without hour extension, a later day always passes. On the current day the
                        // time test passes when now is at or before the end.
                        if (startDateTime.Date >= datetime.Date && (startDateTime.Date > datetime.Date || datetime.TimeOfDay <= endDateTime.TimeOfDay))
                        {
                            CommonHoursLogicMethod(hours);
                            await ViewModel.GetAvailableResource(false);
                        }
                        else
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Available_InValidDateTime, MessageConstants.Alert_Ok);
                        }
                    }
                    else
                    {
                        // With hour extension the stricter rule applies: the shifted start itself
                        // must not be earlier than now.
                        if (startDateTime >= datetime)
                        {
                            CommonHoursLogicMethod(hours);
                            await ViewModel.GetAvailableResource(false);
                        }
                        else
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Available_InValidDateTime, MessageConstants.Alert_Ok);
                        }
                    }
                    // Cleared only after the reload has been awaited, so taps made during the
                    // request are dropped.
                    isMultipleClick = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                isMultipleClick = false;
            }
        }

        /// <summary>
        /// Hourly shifts change the start and end times and roll the booking date when the start
        /// crosses midnight. Day shifts move only the booking date. Both kinds end by normalizing
        /// the times and copying the results into the view model and the shared criteria.
        /// </summary>
        private void CommonHoursLogicMethod(int hours)
        {
            if (Math.Abs(hours) == 1)
            {
                Shared.Instance.SearchCriteria.StartTime = Shared.Instance.SearchCriteria.StartTime.Add(new TimeSpan(hours, 0, 0));
                Shared.Instance.SearchCriteria.EndTime = Shared.Instance.SearchCriteria.EndTime.Add(new TimeSpan(hours, 0, 0));

                // Example: 23:30–23:45 plus one hour gives 24:30–24:45. The booking date advances
                // one day and the times become 00:30–00:45.
                if (Shared.Instance.SearchCriteria.StartTime >= TimeSpan.FromHours(24))
                {
                    Shared.Instance.SearchCriteria.BookingDate = Shared.Instance.SearchCriteria.BookingDate.AddDays(1);
                    Shared.Instance.SearchCriteria.StartTime = Shared.Instance.SearchCriteria.StartTime.Subtract(TimeSpan.FromHours(24));
                    Shared.Instance.SearchCriteria.EndTime = Shared.Instance.SearchCriteria.EndTime.Subtract(TimeSpan.FromHours(24));
                }
                else if (Shared.Instance.SearchCriteria.StartTime < TimeSpan.Zero)
                {
                    Shared.Instance.SearchCriteria.BookingDate = Shared.Instance.SearchCriteria.BookingDate.AddDays(-1);
                    Shared.Instance.SearchCriteria.StartTime = Shared.Instance.SearchCriteria.StartTime.Add(TimeSpan.FromHours(24));
                    Shared.Instance.SearchCriteria.EndTime = Shared.Instance.SearchCriteria.EndTime.Add(TimeSpan.FromHours(24));
                }
            }
            else
            {
                // Any other value is added to the booking date directly. With ±24 this moves the
                // date by exactly one day and leaves the times alone.
                Shared.Instance.SearchCriteria.BookingDate = Shared.Instance.SearchCriteria.BookingDate.Add(new TimeSpan(hours, 0, 0));
            }

            // Keeps the times in 0–24h even when the end wraps but the start does not. Example:
            // 22:30–23:30 plus one hour gives a start of 23:30 and an end of 24:30, which becomes
            // 00:30 on the same booking date.
            Shared.Instance.SearchCriteria.StartTime = NormalizeTimeSpan(Shared.Instance.SearchCriteria.StartTime);
            Shared.Instance.SearchCriteria.EndTime = NormalizeTimeSpan(Shared.Instance.SearchCriteria.EndTime);
            ViewModel.BookingDateLongFormat = ViewModel.GetLongFormatDate(Shared.Instance.SearchCriteria.BookingDate);
            // The searched range is one second narrower at each end. Example: 09:00–10:00 is
            // searched as 09:00:01–09:59:59.
            var startTime = Shared.Instance.SearchCriteria.BookingDate.Date + Shared.Instance.SearchCriteria.StartTime + TimeSpan.FromSeconds(1);
            var endTime = Shared.Instance.SearchCriteria.BookingDate.Date + Shared.Instance.SearchCriteria.EndTime - TimeSpan.FromSeconds(1);
            ViewModel.SearchStartDateTime = startTime;
            ViewModel.SearchEndDateTime = endTime;
            ViewModel.StartTimeUpdated = ViewModel.GetTime(Shared.Instance.SearchCriteria.BookingDate, Shared.Instance.SearchCriteria.StartTime);
            ViewModel.EndTimeUpdated = ViewModel.GetTime(Shared.Instance.SearchCriteria.BookingDate, Shared.Instance.SearchCriteria.EndTime);
            Shared.Instance.SearchCriteria.StartTimeUpdated = ViewModel.StartTimeUpdated;
            Shared.Instance.SearchCriteria.EndTimeUpdated = ViewModel.EndTimeUpdated;
        }

        /// <summary>
        /// Wraps any tick count into a single day. The second modulo after adding a day makes
        /// negative values positive. Example: −1h gives −1h + 24h = 23h, and 25h gives 1h.
        /// </summary>
        public TimeSpan NormalizeTimeSpan(TimeSpan ts)
        {
            var max = TimeSpan.TicksPerDay;
            return TimeSpan.FromTicks(((ts.Ticks % max) + max) % max);
        }

        private async void AddOneHour_Tapped(object sender, EventArgs e)
        {
            await ChangeTime(1);
        }
        private async void RemoveOneHour_Tapped(object sender, EventArgs e)
        {
            await ChangeTime(-1);
        }

        private async void AddOneDay_Tapped(object sender, EventArgs e)
        {
            await ChangeTime(24);
        }
        private async void RemoveOneDay_Tapped(object sender, EventArgs e)
        {
            await ChangeTime(-24);
        }

        private void Filter_Clicked(object sender, EventArgs e)
        {
            // Toggles the filter panel only when the view model has dynamic filters. Otherwise it
            // shows an alert that is not awaited.
            if (ViewModel.DynamicFilters != null && ViewModel.DynamicFilters.Count() > 0)
                filterPanel.IsVisible = !filterPanel.IsVisible;
            else
                DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Available_NoFilterCriteria, MessageConstants.Alert_Ok);
        }
    }
}
