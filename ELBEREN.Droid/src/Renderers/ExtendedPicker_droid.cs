/*
 * When an ExtendedPicker is first attached, removes the native background and sets the Roboto
 * Regular font, the Small named size for Picker and black text. An exception, such as a missing
 * font asset, is logged to App Center and the steps after it are skipped.
 */
using System;
using Android.Graphics;
using Android.Widget;
using Microsoft.AppCenter.Crashes;
using ELBEREN.CustomRenderers;
using ELBEREN.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedPicker), typeof(ExtendedPicker_droid))]
namespace ELBEREN.Droid.Renderers
{
    public class ExtendedPicker_droid : PickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            try
            {
                if (e.OldElement == null)
                {
                    this.Control.Background = null;
                    this.Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Fonts/Roboto-Regular.ttf");
                    this.Control.TextSize = (float)Device.GetNamedSize(NamedSize.Small, typeof(Picker));
                    this.Control.SetTextColor(Android.Graphics.Color.Black);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
