/*
 * Popup page that shows its XAML layout bound to the booking option view model passed in, and
 * overrides the back-button and background-tap handlers to return false.
 */
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileDetailsInstructionPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ProfileDetailsInstructionPopup(BookingOptionViewModel viewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent so the bindings created from the XAML resolve against
            // this view model.
            BindingContext = viewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false leaves the back press unhandled by this page.
            return false;
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false tells the popup library not to close the popup when the area outside
            // it is tapped.
            return false;
        }
    }
}
