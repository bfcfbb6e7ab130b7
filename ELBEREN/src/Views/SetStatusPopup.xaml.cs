/*
 * Popup page that shares one status-details view model as its binding context and writes date
 * picker choices back into it. Each date handler stores the picked date and a display string whose
 * pattern depends on the shared user's language preference. Tapping the background clears two view
 * model flags, and tapping a calendar image focuses the matching picker.
 */
using ELBEREN.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using AppModels = ELBEREN.Models;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetStatusPopup : PopupPage
    {
        /// <summary>
        /// Same instance as BindingContext, kept typed so handlers can set properties without
        /// casting.
        /// </summary>
        StatusDetailsViewModel viewModel;
        public SetStatusPopup(ViewModels.StatusDetailsViewModel statusDetailsViewModel)
        {
            InitializeComponent();
            BindingContext = statusDetailsViewModel;
            viewModel = statusDetailsViewModel;
            BackgroundClicked += OnBackgroundClicked;
        }

        private void OnBackgroundClicked(object sender, EventArgs e)
        {
            // Tapping outside the popup resets both flags so the view model treats the popup as
            // closed.
            viewModel.IsMultipleClick = false;
            viewModel.SetPopupActive = false;
        }


        private void FromDate1_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (viewModel != null)
            {
                var newDate = e.NewDate;

                // Lowercased so any casing of en-us matches; an unset preference gives null and
                // falls to the else branch.
                string preference = ELBEREN.Models.Shared.Instance.User.LanguagePreference?.ToLower();

                if (!string.IsNullOrWhiteSpace(preference) && preference.Equals("en-us"))
                {
                    viewModel.FromDate = e.NewDate;
                    // A 5 March pick reads "Mar 05" plus the four-digit year; invariant culture
                    // keeps month abbreviations in English.
                    viewModel.FromDateFormatforPopup = viewModel.FromDate.ToString("MMM dd yyyy", CultureInfo.InvariantCulture);
                }
                else
                {
                    viewModel.FromDate = e.NewDate;
                    // The same pick reads "05/Mar/" plus the year.
                    viewModel.FromDateFormatforPopup = viewModel.FromDate.ToString("dd/MMM/yyyy", CultureInfo.InvariantCulture);
                }

            }
        }

        /// <summary>
        /// Mirrors the from-date handler but fills ToDate and its popup string.
        /// </summary>
        private void EndDate1_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (viewModel != null)
            {
                var newDate = e.NewDate;

                string preference = ELBEREN.Models.Shared.Instance.User.LanguagePreference?.ToLower();

                if (!string.IsNullOrWhiteSpace(preference) && preference.Equals("en-us"))
                {
                    viewModel.ToDate = e.NewDate;
                    viewModel.ToDateFormatforPopup = viewModel.ToDate.ToString("MMM dd yyyy", CultureInfo.InvariantCulture);
                }
                else
                {
                    viewModel.ToDate = e.NewDate;
                    viewModel.ToDateFormatforPopup = viewModel.ToDate.ToString("dd/MMM/yyyy", CultureInfo.InvariantCulture);
                }
                   
            }
        }

        private void FromDateImage_Tapped(object sender, EventArgs e)
        {
            // Focuses the picker so the image works as its trigger.
            FromDate1.Focus();
        }

        private void EndDateImage_Tapped(object sender, EventArgs e)
        {
            EndDate1.Focus();
        }
    }
}
