/*
 * A confirmation popup offering two ways to cancel a booking through a shared
 * ResourceDetailViewModel: Continue passes the current item's BookingItemId to MultiCancelBooking,
 * while Cancel All calls CancelBooking with no argument. Both handlers clear the view model's
 * popup-active flag, close the popup and set IsBusy while the call is awaited. A zero result
 * replaces the app's main page with a BookingConfirmation. Other results show an error alert
 * unless they match Success or Duplicate_Request.
 */
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiBookingCancelPopup : PopupPage
    {
        #region Private Members
        private ResourceDetailViewModel _resourceDetailViewModel;
        #endregion
        /// <summary>
        /// The same view model is the binding context and is kept for the handlers, which read and
        /// set its flags.
        /// </summary>
        public MultiBookingCancelPopup(ResourceDetailViewModel resourceDetailViewModel)
        {
            InitializeComponent();
            BindingContext = resourceDetailViewModel;

            _resourceDetailViewModel = resourceDetailViewModel;

            // The label and button texts are set here from MessageConstants.
            lblAlert.Text = MessageConstants.Alert_Heading;
            lblMessage.Text = MessageConstants.MultiCancellation_Confirmation;
            btnConfirm.Text = MessageConstants.Alert_Continue;
            btnCancelAll.Text = MessageConstants.Alert_CancelAll;



            // A background tap only clears the popup-active flag, so the view model stops treating
            // the popup as open.
            BackgroundClicked += OnBackgroundClicked;
        }

        private void OnBackgroundClicked(object sender, EventArgs e)
        {
            _resourceDetailViewModel.IsMultiBookingCancelPopupActive = false;
        }

        private async void btnConfirm_Clicked(object sender, EventArgs e)
        {
            _resourceDetailViewModel.IsMultiBookingCancelPopupActive = false;
            await PopupNavigation.PopAsync();
            _resourceDetailViewModel.IsBusy = true;
            // Only the current ResourceItem's BookingItemId is sent here.
            var cancel = await _resourceDetailViewModel.MultiCancelBooking(_resourceDetailViewModel.ResourceItem.BookingItemId);
            // Zero is success. A repeated request (Duplicate_Request) shows no alert either.
            if (cancel == 0)
            {
                _resourceDetailViewModel.IsBusy = false;
               // Replacing MainPage swaps out the whole navigation root, not just this page.
               Application.Current.MainPage = new BookingConfirmation(_resourceDetailViewModel, true);
            }
            else
            {
                switch (cancel)
                {
                    case (int)ErrorCodes.Success:
                    case (int)ErrorCodes.Duplicate_Request:
                        break;
                    default:
                        await DisplayAlert(MessageConstants.Error_Heading, MessageConstants.API_Internal_Error, MessageConstants.Alert_Ok);
                        break;
                }
            }
            // Clears IsBusy on every path, including after the alert is dismissed.
            _resourceDetailViewModel.IsBusy = false;
        }

        private async void btnCancelAll_Clicked(object sender, EventArgs e)
        {
            _resourceDetailViewModel.IsMultiBookingCancelPopupActive = false;
            await PopupNavigation.PopAsync();
            _resourceDetailViewModel.IsBusy = true;
            // CancelBooking takes no id, unlike the Continue handler.
            var cancel = await _resourceDetailViewModel.CancelBooking();
            if (cancel == 0)
            {
                _resourceDetailViewModel.IsBusy = false;
                Application.Current.MainPage = new BookingConfirmation(_resourceDetailViewModel, true);
            }
            else
            {
                switch (cancel)
                {
                    case (int)ErrorCodes.Success:
                    case (int)ErrorCodes.Duplicate_Request:
                        break;
                    default:
                        await DisplayAlert(MessageConstants.Error_Heading, MessageConstants.API_Internal_Error, MessageConstants.Alert_Ok);
                        break;
                }
            }
            _resourceDetailViewModel.IsBusy = false;
        }
    }
}
