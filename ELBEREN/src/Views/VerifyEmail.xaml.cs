/*
 * Runs the email verification screen, where the user types a key that the shared LoginViewModel
 * checks. A successful check shows the returned message and then swaps the app's root page to
 * Login. A failed check or an empty key puts a message in the view model's ErrorMessage instead. A
 * separate link swaps to RegisterPassword, and focusing the key entry slides the layout up.
 */
using ELBEREN.Utilities;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static ELBEREN.Utilities.MessageConstants;
using CommonServiceLocator;
using ELBEREN.ViewModels;
using System.Net.Http;
using ELBEREN.Models;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyEmail : ContentPage
    {
        LoginViewModel ViewModel;

        public VerifyEmail()
        {
            InitializeComponent();
            // On Android, the window pans rather than resizes when the soft keyboard opens, and
            // the grid translation below adds to that shift.
            Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);

            VerificationKey.Focused += VerificationKey_Focused;
            VerificationKey.Unfocused += VerificationKey_Unfocused;
            ViewModel = ServiceLocator.Current.GetInstance<LoginViewModel>();
            Submit.Clicked += new SingleClick(Submit_Clicked).Click;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += new SingleClick(RegisterAgain_Clicked).Click;
            lblRegisterAgain.GestureRecognizers.Add(tapGestureRecognizer);
            // Submit_Clicked casts BindingContext back, so loginModel and ViewModel are one object
            // unless BindingContext is later replaced.
            BindingContext = ViewModel;
        }

        private async void Submit_Clicked(object sender, EventArgs e)
        {
            var loginModel = BindingContext as LoginViewModel;
            // Clears the previous error first, so a null result leaves nothing displayed.
            loginModel.ErrorMessage = "";
            try
            {
                if (!string.IsNullOrWhiteSpace(VerificationKey.Text))
                {
                    EmailVerify verifyEmail = await this.ViewModel.VerifyEmail(VerificationKey.Text);

                    if (verifyEmail != null)
                    {
                        if (verifyEmail.IsVerified)
                        {

                            await DisplayAlert("", verifyEmail.ResponseMessage, Alert_Ok);
                            // Runs only after the alert is dismissed, because DisplayAlert is
                            // awaited.
                            App.Current.MainPage = new Login();

                        }
                        else
                        {
                            loginModel.ErrorMessage = verifyEmail.ResponseMessage;
                        }
                    }

                }
                else
                {
                    loginModel.ErrorMessage = VerifyEmail_ValidKey;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, and ErrorMessage stays empty.
                Crashes.TrackError(ex);
            }
        }

        private void Login_Clicked(object sender, EventArgs e)
        {
            // Replaces the root page rather than pushing onto a navigation stack.
            App.Current.MainPage = new Login();
        }

        private void RegisterAgain_Clicked(object sender, EventArgs e)
        {
            App.Current.MainPage = new RegisterPassword();
        }

        void VerificationKey_Focused(object sender, FocusEventArgs e)
        {
            // Slides grd 220 units up over 300 ms, and the Unfocused handler returns it to 0.
            grd.TranslateTo(0, -220, 300, Easing.SinInOut);
        }

        void passwordEntry_Focused(object sender, FocusEventArgs e)
        {
            grd.TranslateTo(0, -220, 300, Easing.SinInOut);
        }

        void VerificationKey_Unfocused(object sender, FocusEventArgs e)
        {
            grd.TranslateTo(0, 0, 300, Easing.SinInOut);
        }
        void PasswordEntry_Unfocused(object sender, FocusEventArgs e)
        {
            grd.TranslateTo(0, 0, 300, Easing.SinInOut);
        }
    }
}
