/*
 * Code-behind for a page that shows one week of statuses. The constructor builds the item
 * templates for the week and team lists in code, colours the layout from the stored client
 * background colour, resolves the view model from the service locator, and adjusts top padding on
 * iOS. While either of the view model's popup flags is set, the back button does nothing. Tapping
 * opens a date picker. Picking a date moves the view model to the Monday–Sunday week that contains
 * it, rebuilds the date label and reloads the weekly availability.
 */
using ELBEREN.Models;
using ELBEREN.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using CommonServiceLocator;


namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusDetails : ContentPage
    {
        readonly StatusDetailsViewModel ViewModel;

        public StatusDetails()
        {
            InitializeComponent();
            // The user's day cells (tap sets that day's status) and the team rows are built in code.
            BindableLayout.SetItemTemplate(weeklist, CreateDayStatusTemplate());
            BindableLayout.SetItemTemplate(teamlist, new DataTemplate(LoadTeamMemberTemplate));
            // The "ClientBackGroundColor" entry must already be in Application.Current.Properties
            // as a hex colour string before this page is built.
            subgrid.BackgroundColor = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
            ViewModel = ServiceLocator.Current.GetInstance<StatusDetailsViewModel>();
            if (Device.RuntimePlatform == "iOS")
            {
                var deviceDisplayInfo = DeviceDisplay.MainDisplayInfo;
                var deviceWidth = deviceDisplayInfo.Width;
                var deviceHeight = deviceDisplayInfo.Height;
                // A 750 by 1334 display gets less top padding. Every other iOS display gets more
                // padding and extra padding on the date label.
                if (deviceWidth == 750 && deviceHeight == 1334d)
                {
                    rootgrid.Padding = new Thickness(0d, 25d, 0d, 0d);
                }
                else
                {
                    rootgrid.Padding = new Thickness(0d, 33d, 0d, 0d);
                    DateRangeLabel.Padding = new Thickness(5d, 10d, 5d, 5d);
                }
                rootgrid.BackgroundColor = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());

            }
            // The binding context is set last, once the view model has been resolved.
            BindingContext = ViewModel;
        }
        protected override bool OnBackButtonPressed()
        {
            if (ViewModel != null)
            {
                if (ViewModel.SetPopupActive || ViewModel.MultiDayConfirmationPopupActive)
                {
                    // Returning true consumes the back press, so the open popup stays and the page
                    // is not popped.
                    return true;
                }
            }
            return base.OnBackButtonPressed();
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {
                // The picker opens on the week currently shown.
                datetimepicker.Date = ViewModel.CurrentWeekStartDate;
                datetimepicker.Focus();
            }
        }

        private async void datetimepicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                if (ViewModel != null)
                {
                    DateTime selectedDate = e.NewDate;
                    // This is the number of days back to Monday. The +7 keeps it non-negative:
                    // Sunday (0) gives (0-1+7)%7 = 6, and Wednesday (3) gives 2.
                    int deductedDay = ((int)selectedDate.DayOfWeek - 1 + 7) % 7;
                    ViewModel.CurrentWeekStartDate = ViewModel.CurrentWeekMonday = selectedDate.AddDays(-deductedDay);
                    ViewModel.CurrentWeekSunday = ViewModel.CurrentWeekMonday.AddDays(6);
                    var language = Shared.Instance.User.LanguagePreference.ToLower();
                    if (!string.IsNullOrWhiteSpace(language) && language.Equals("en-us"))
                    {
                        // The month and year come from Sunday, so a week that crosses a month
                        // boundary shows the later month.
                        ViewModel.DateLabel = ViewModel.CurrentWeekSunday.ToString("MMM") + " " + ViewModel.CurrentWeekMonday.ToString("dd") + " - " + ViewModel.CurrentWeekSunday.ToString("dd") + " " + ViewModel.CurrentWeekSunday.ToString("yyyy");
                    }
                    else
                    {
                        ViewModel.DateLabel = ViewModel.CurrentWeekMonday.ToString("dd") + " - " + ViewModel.CurrentWeekSunday.ToString("dd") + " " + ViewModel.CurrentWeekSunday.ToString("MMM yy");

                    }
                    // The week fields and the label are set before the reload, so the load sees
                    // the new week.
                    await ViewModel.LoadUserWeeklyAvailability(false);
                }
            }
            catch (Exception exception)
            {
                // Errors are recorded rather than rethrown, because an exception escaping an async
                // void handler would crash the app.
                Crashes.TrackError(exception);
            }
        }
    }
}
