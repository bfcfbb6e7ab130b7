/*
 * Runs a registration page that checks an email, a password and its confirmation, then registers
 * the password through the shared LoginViewModel. The view model comes from the service locator
 * and is also the binding context, so the page reports problems by setting its ErrorMessage.
 * Checks run in a fixed order: both fields filled, email pattern, PasswordPolicy, then match with
 * the confirmation. Only after all four pass is the service called; success shows an alert and
 * replaces the main page with VerifyEmail. Focusing any entry slides the grid up, and leaving it
 * slides the grid back.
 */
using Microsoft.AppCenter.Crashes;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using System;
using System.Text.RegularExpressions;
using CommonServiceLocator;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPassword : ContentPage
    {
        private readonly LoginViewModel ViewModel;

        public RegisterPassword()
        {
            InitializeComponent();
            // Sets pan mode on the whole Android application, not only on this page, so it stays
            // in effect after leaving.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);

            emailId.Focused += EmailId_Focused;
            password.Focused += PasswordEntry_Focused;
            confirmPassword.Focused += ConfirmPassword_Focused;

            emailId.Unfocused += EmailId_Unfocused;
            password.Unfocused += PasswordEntry_Unfocused;
            confirmPassword.Unfocused += ConfirmPassword_Unfocused;

            ViewModel = ServiceLocator.Current.GetInstance<LoginViewModel>();
            emailId.Completed += (sender, e) => {
                password.Focus();
            };

            // Return in the password field moves focus to Submit and does not press it; the
            // confirmation entry has no Completed handler.
            password.Completed += (sender, e) => {
                Submit.Focus();
            };

            // Both buttons go through SingleClick's Click rather than being attached directly to
            // their handlers.
            Submit.Clicked += new SingleClick(Submit_Clicked).Click;
            Login.Clicked += new SingleClick(Login_Clicked).Click;
            this.BindingContext = ViewModel;
        }

        private async void Submit_Clicked(object sender, EventArgs e)
        {
            // This is the same instance as ViewModel, because the constructor set the binding
            // context to it.
            var loginModel = this.BindingContext as LoginViewModel;
            // Clears any earlier message so that only the outcome of this attempt is shown.
            loginModel.ErrorMessage = "";
            try
            {
                if (!String.IsNullOrWhiteSpace(emailId.Text) && (!String.IsNullOrWhiteSpace(password.Text)))
                {
                    Regex regex = new Regex(@"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
                    Match match = regex.Match(emailId.Text);
                    if (match.Success)
                    {
                        string strErrorMessage = null;
                        // A policy failure is shown as an alert with the policy's own text, not
                        // through ErrorMessage.
                        if (PasswordPolicy.IsValid(password.Text, out strErrorMessage))
                        {
                            if (password.Text == confirmPassword.Text)
                            {
                                var registerResponse = await ViewModel.RegisterPassword(emailId.Text, password.Text);
                                if (registerResponse.IsSuccess)
                                {
                                    await DisplayAlert("", registerResponse.ResponseMessage, MessageConstants.Alert_Ok);
                                    Xamarin.Forms.Application.Current.MainPage = new VerifyEmail();
                                }
                                else
                                { 
                                    loginModel.ErrorMessage = registerResponse.ResponseMessage;
                                }
                            }
                            else
                            {
                                loginModel.ErrorMessage = MessageConstants.RegisterPassword_ConfirmPasswordNotMatch;
                            }
                        }
                        else
                        {
                            await DisplayAlert(MessageConstants.Alert_Heading, strErrorMessage, MessageConstants.Alert_Ok);
                        }

                    }
                    else
                    {
                        loginModel.ErrorMessage = MessageConstants.ProvideValidEmailAddress;
                    }
                }
                else
                {
                    loginModel.ErrorMessage = MessageConstants.RegisterPassword_ValidEmailIdAndPassword;
                }
            }
            catch (Exception exception)
            {
                // Exceptions, including a failed RegisterPassword call, are only reported, and
                // ErrorMessage stays empty.
                Crashes.TrackError(exception);
            }
        }

        private void Login_Clicked(object sender, EventArgs e)
        {
            App.Current.MainPage = new Login();
        }

        private void EmailId_Focused(object sender, FocusEventArgs e)
        {
            // Moves the grid 220 units up over 300 ms so it is not hidden by the keyboard; all
            // three entries use the same offset.
            grd.TranslateTo(0, -220, 300, Easing.SinInOut);
        }

        private void PasswordEntry_Focused(object sender, FocusEventArgs e)
        {
            grd.TranslateTo(0, -220, 300, Easing.SinInOut);
        }

        private void ConfirmPassword_Focused(object sender, FocusEventArgs e)
        {
            grd.TranslateTo(0, -220, 300, Easing.SinInOut);
        }

        private void EmailId_Unfocused(object sender, FocusEventArgs e)
        {
            // Translating to 0 returns the grid to its layout position, whatever offset it had
            // before.
            grd.TranslateTo(0, 0, 300, Easing.SinInOut);
        }

        private void PasswordEntry_Unfocused(object sender, FocusEventArgs e)
        {
            grd.TranslateTo(0, 0, 300, Easing.SinInOut);
        }

        private void ConfirmPassword_Unfocused(object sender, FocusEventArgs e)
        {
            grd.TranslateTo(0, 0, 300, Easing.SinInOut);
        }
    }
}
