/*
 * A Xamarin.Forms page that shows a booking's details from a view model and checks the start and
 * end time pickers each time they change. A rejected time shows an alert and sets the picker back
 * to the resource's stored time. The pickers are only watched when the page is built through the
 * view-model constructor.
 */
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceDetail : ContentPage
    {
        ServiceDetailViewModel viewModel;
        public ServiceDetail()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML controls exist before they are bound
        /// and subscribed.
        /// </summary>
        public ServiceDetail(ServiceDetailViewModel serviceModel) : this()
        {
            viewModel = serviceModel;
            // Set before BindingContext so the first binding pass already sees the formatted date.
            viewModel.BookingDateLongFormat = viewModel.GetLongFormatDate(viewModel.Resource.BookingDate);
            BindingContext = viewModel;
            // PropertyChanged fires for every picker property, not only Time, so these checks run
            // on any change.
            startTimer.PropertyChanged += StartTimePicker_PropertyChanged;
            endTimer.PropertyChanged += EndTimePicker_PropertyChanged;
        }

        private void StartTimePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (startTimer.Time >= endTimer.Time)
            {
                DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Service_InValidStartTime, MessageConstants.Alert_Ok);
                // Setting Time raises PropertyChanged again, so this handler runs once more with
                // the stored value.
                startTimer.Time = viewModel.Resource.StartTime;
            }
            else if (startTimer.Time >= Shared.Instance.SearchCriteria.EndTime || startTimer.Time < Shared.Instance.SearchCriteria.StartTime)
            {
                // With a 09:00–17:00 search window, a start of 17:00 or 08:30 lands here.
                DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Service_InValidBookingStartTime, MessageConstants.Alert_Ok);
                startTimer.Time = viewModel.Resource.StartTime;
            }
        }
        private void EndTimePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (endTimer.Time <= startTimer.Time)
            {
                DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Service_InValidEndTime, MessageConstants.Alert_Ok);
                endTimer.Time = viewModel.Resource.EndTime;
            }
            else if (endTimer.Time > Shared.Instance.SearchCriteria.EndTime || endTimer.Time <= Shared.Instance.SearchCriteria.StartTime)
            {
                // Unlike the start check, an end equal to the window's end is allowed, but not one
                // equal to its start.
                DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Service_InValidBookingEndTime, MessageConstants.Alert_Ok);
                endTimer.Time = viewModel.Resource.EndTime;
            }
        }
        
        async void btnBack_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
