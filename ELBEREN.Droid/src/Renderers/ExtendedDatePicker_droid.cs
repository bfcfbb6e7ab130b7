/*
 * Android renderer for the extended date picker: it strips the native background, applies the
 * bundled Roboto font at the medium named size, and writes the date text itself. The date format
 * depends on the user's language preference. UpdateDateFormat sets it when the renderer first gets
 * an element and again after each date selection.
 */
using System;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.Platform.Android;
using ELBEREN.CustomRenderers;
using ELBEREN.Droid.Renderers;
using Android.Graphics;
using Xamarin.Forms;
using ELBEREN.Models;

[assembly: ExportRenderer(typeof(ExtendedDatePicker), typeof(ExtendedDatePicker_droid))]
namespace ELBEREN.Droid.Renderers
{
    public class ExtendedDatePicker_droid : DatePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            // Styling and the handler subscription run only on first attachment, when there is no
            // previous element.
            if (e.OldElement == null)
            {
                this.Control.Background = null;
                this.Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Fonts/Roboto-Regular.ttf");
                this.Control.TextSize = (float)Device.GetNamedSize(NamedSize.Medium, typeof(DatePicker));
                if (this.Element != null)
                {
                    Element.DateSelected += OnDateSelected;
                }

                UpdateDateFormat();
            }
        }

        private void OnDateSelected(object sender, DateChangedEventArgs e)
        {
            UpdateDateFormat();
        }

        private void UpdateDateFormat()
        {
            string dateFormat = string.Empty;

            // Lowercasing lets "EN-US" or "en-US" match; a null preference stays null and falls to
            // the else branch.
            var languagepref = Shared.Instance.User.LanguagePreference?.ToLower();

            if (!string.IsNullOrWhiteSpace(languagepref) && languagepref.Equals("en-us"))
            {
                dateFormat = "MMM dd yyyy";
            }
            else
            {
                // Any other preference, including none, gets day/month/year with the month
                // abbreviated.
                dateFormat = "dd/MMM/yyyy";
            }

            if (Control != null && Element != null)
            {
                // Element and Control are checked here because this method also runs from the
                // DateSelected handler.
                Control.Text = Element.Date.ToString(dateFormat);
            }
        }
    }
}
