/*
 * Drives a two-step password reset page. The first step validates an email and username, asks the
 * shared LoginViewModel to request a reset, and on a verified reply swaps the request view for the
 * reset view. The second step checks an OTP and new password against PasswordPolicy and the
 * confirmation field, then asks the view model to reset and returns to Login on the expected
 * success text. Exceptions in either handler are sent to App Center crash tracking and are not
 * rethrown.
 */
using CommonServiceLocator;
using Microsoft.AppCenter.Crashes;
using ELBEREN.CustomRenderers;
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    public partial class ForgotPassword : ContentPage
    {
        /// <summary>
        /// The null-forgiving default only silences nullability warnings; the constructor assigns
        /// the real instance.
        /// </summary>
        private readonly LoginViewModel ViewModel = default!;
        public ForgotPassword()
        {
            InitializeComponent();
            // Resolved after InitializeComponent and then used as BindingContext, so XAML bindings
            // and both handlers share the same view model instance.
            ViewModel = ServiceLocator.Current.GetInstance<LoginViewModel>();
            BindingContext = ViewModel;
        }

        /// <summary>
        /// Being async void, this handler cannot surface errors to its caller, so everything is
        /// wrapped in try/catch. The request view is hidden first, and each failure branch shows it
        /// again.
        /// </summary>
        private async void ForgotPassword_Clicked(object sender, EventArgs e)
        {
            try
            {
                forgotPasswordView.IsVisible = false;
                if (!string.IsNullOrWhiteSpace(emailId.Text) && !string.IsNullOrWhiteSpace(username.Text))
                {
                    string emailPattern = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
                    if (Regex.Match(emailId.Text, emailPattern).Success)
                    {
                        var ForgotPassword = await ViewModel.ForgotPassword(emailId.Text, username.Text);
                        // On a verified reply the request view stays hidden and only the reset
                        // view is shown.
                        if (ForgotPassword != null && ForgotPassword.IsVerified)
                        {
                            forgotMessage.Text = ForgotPassword.ResponseMessage;
                            ResetPasswordView.IsVisible = true;
                        }
                        else if (ForgotPassword != null && !string.IsNullOrEmpty(ForgotPassword.ResponseMessage) && ForgotPassword.ResponseMessage.Equals("Password is not registered yet, So can not request to reset password."))
                        {
                            // The server message is compared character for character, so any
                            // change in its wording lands in the generic not-found branch instead.
                            forgotMessage.Text = MessageConstants.PasswordNotRegistred;
                            forgotPasswordView.IsVisible = true;
                        }
                        else
                        {
                            forgotMessage.Text = MessageConstants.CorporateEmailIdNotFound;
                            forgotPasswordView.IsVisible = true;
                        }
                    }
                    else
                    {
                        forgotMessage.Text = MessageConstants.ProvideValidEmailAddress;
                        forgotPasswordView.IsVisible = true;
                    }
                }
                else if (string.IsNullOrWhiteSpace(emailId.Text) || string.IsNullOrWhiteSpace(username.Text))
                {
                    // This condition is the exact complement of the first test, so it runs
                    // whenever either field is blank and reuses the not-found text.
                    forgotMessage.Text = MessageConstants.CorporateEmailIdNotFound;
                    forgotPasswordView.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async void ResetBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                // All three fields must be non-blank before the policy or match checks run.
                if (!string.IsNullOrWhiteSpace(otp.Text) && !string.IsNullOrWhiteSpace(resetpassword.Text) && !string.IsNullOrWhiteSpace(resetConfirmpassword.Text))
                {
                    string errMessage;
                    // errMessage is only read when the policy rejects the password.
                    if (PasswordPolicy.IsValid(resetpassword.Text, out errMessage))
                    {
                        if (resetpassword.Text == resetConfirmpassword.Text)
                        {
                            var ResetPassword = await ViewModel.ResetPassword(otp.Text, resetpassword.Text);
                            if (ResetPassword != null && ResetPassword.IsVerified)
                            {
                                // A verified reply with any other text is shown inline, and the
                                // user stays on the reset view.
                                if (ResetPassword.ResponseMessage == MessageConstants.PasswordResetSuccessful)
                                {
                                    await Application.Current.MainPage.DisplayAlert("", ResetPassword.ResponseMessage, MessageConstants.Alert_Ok);
                                    // Replacing MainPage drops this page, so the user must log in
                                    // again.
                                    Application.Current.MainPage = new Login();
                                }
                                else
                                {
                                    resetLink.Text = ResetPassword.ResponseMessage;
                                    ResetPasswordView.IsVisible = true;
                                }
                            }
                            else
                            {
                                resetLink.Text = MessageConstants.WrongVerificationKey;
                            }
                        }
                        else
                        {
                            resetLink.Text = MessageConstants.RegisterPassword_ConfirmPasswordNotMatch;
                            ResetPasswordView.IsVisible = true;
                        }
                    }
                    else
                    {
                        await DisplayAlert(MessageConstants.Alert_Heading, errMessage, MessageConstants.Alert_Ok);
                        ResetPasswordView.IsVisible = true;
                    }
                }
                else
                {
                    resetLink.Text = MessageConstants.ProvideValidKeyandPassword;
                    ResetPasswordView.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the user sees no message.
                Crashes.TrackError(ex);
            }
        }

        private void loginBtn_Clicked(object sender, EventArgs e)
        {
            // Returns to Login without calling the view model.
            Application.Current.MainPage = new Login();
        }
    }
}
