/*
 * Shows a logout view whose caption comes from a constant and, on submit, swaps the app's root
 * page for a new landing page.
 */
using System;
using ELBEREN.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Logout
    {
        public string LogoutText => GeneralConstants.CAP_LOGOUT;
        public Logout()
        {
            InitializeComponent();
            // Binding to itself lets the XAML read LogoutText.
            BindingContext = this;
        }

        private void Submit_Clicked(object sender, EventArgs e)
        {
            // Setting MainPage rather than pushing discards the old navigation stack, so Back
            // cannot return here.
            Application.Current.MainPage = new NavigationPage(new SetDefaultLandingPage());

        }
    }
}
