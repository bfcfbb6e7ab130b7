/*
 * A popup page that displays and binds to a caller-supplied StatusDetailsViewModel; tapping
 * outside the popup clears two of that view model's flags.
 */
using ELBEREN.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;
using System;
using Xamarin.Forms;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiDaySummaryPopup : PopupPage
    {
        private StatusDetailsViewModel viewModel;

        public MultiDaySummaryPopup(StatusDetailsViewModel statusDetailsViewModel)
        {
            InitializeComponent();
            this.BindingContext = statusDetailsViewModel;
            // Kept in a field so the background-click handler can reach the same instance that
            // bindings use.
            viewModel = statusDetailsViewModel;
            this.BackgroundClicked += OnBackgroundClicked;
        }

        private void OnBackgroundClicked(object sender, EventArgs e)
        {
            // Both flags are reset together on every background tap.
            this.viewModel.IsMultipleClick = false;
            this.viewModel.MultiDayConfirmationPopupActive = false;
           
        }
    }
}
