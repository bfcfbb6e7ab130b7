/*
 * Shows a confirmation page after a scan by copying the scanned resource's booking details and a
 * caller-supplied message into a BookingConfirmationViewModel, which becomes the page's binding
 * context. The Home button returns to the home page, and a tap handler copies the booking
 * reference to the clipboard.
 */
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Plugin.Clipboard;
using System;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanConfirmation : ContentPage
    {
        BookingConfirmationViewModel viewModel;
        public ScanConfirmation()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
            // The handler is wrapped in a SingleClick object, so clicks reach Home_Clicked only
            // through that object's Click method.
            Home1.Clicked += new EventHandler(new SingleClick((object sender, EventArgs e) => Home_Clicked(sender, e)).Click);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the page is built and the Home handler
        /// is wired before the view model is filled.
        /// </summary>
        public ScanConfirmation(ELBEREN.ViewModels.ScanViewModel resourceDetailViewModel, string message) : this()
        {
            try
            {
                viewModel = new BookingConfirmationViewModel();
                viewModel.ResourceName = resourceDetailViewModel.Resource.ResourceName;
                viewModel.ResourceAddress = resourceDetailViewModel.Resource.ResourceAddress;
                viewModel.BookingDate = resourceDetailViewModel.Resource.BookingDate;
                viewModel.StartTime = resourceDetailViewModel.Resource.StartTime;
                viewModel.EndTime = resourceDetailViewModel.Resource.EndTime;

                var timeConverter = new TimeSpanToTimeStringConverter();
                viewModel.StartTimeUpdated = resourceDetailViewModel.Resource.StartTimeUpdated;
                viewModel.EndTimeUpdated = resourceDetailViewModel.Resource.EndTimeUpdated;
                viewModel.ConfirmationMessage = message;
                viewModel.BookingReferenceNumber = resourceDetailViewModel.Resource.RefrenceNumber;
                this.BindingContext = viewModel;
            }
            catch (Exception ex)
            {
                // A failure while copying is reported instead of propagating, and BindingContext
                // is then left unset.
                Crashes.TrackError(ex);
            }

        }

        private void Home_Clicked(object sender, EventArgs e)
        {
            PageHelper.RedirectToHome();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // This relies on viewModel having been set by the two-argument constructor.
            CrossClipboard.Current.SetText(viewModel.BookingReferenceNumber);
            // The alert task is not awaited, so the handler returns without waiting for the alert
            // to close.
            DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_RefId_ClipBoard,MessageConstants.Alert_Ok);
           
        }

    }
}
