/*
 * Android renderer for the extended time picker. On first attachment it removes the native
 * background, sets the text locale from the app's current locale and applies the Roboto font at
 * the medium named size. Any exception is reported to App Center Crashes.
 */
using System;
using Android.Graphics;
using Java.Util;
using Microsoft.AppCenter.Crashes;
using ELBEREN.CustomRenderers;
using ELBEREN.Droid.Renderers;
using ELBEREN.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedTimePicker), typeof(ExtendedTimePicker_droid))]

namespace ELBEREN.Droid.Renderers
{
    public class ExtendedTimePicker_droid : TimePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);
            try
            {
                if (e.OldElement == null)
                {
                    Control.Background = null;
                    // The Java locale is built from the string that Translator.GetCurrentLocale
                    // returns.
                    Control.TextLocale = new Locale(Translator.GetCurrentLocale);
                    Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Fonts/Roboto-Regular.ttf");
                    Control.TextSize = (float)Device.GetNamedSize(NamedSize.Medium, typeof(TimePicker));
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
