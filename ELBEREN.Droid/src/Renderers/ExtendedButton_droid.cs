/*
 * When an ExtendedButton is attached, removes the native button background, sets the Roboto
 * Regular font from the app's assets and turns off Android's automatic upper-casing of button
 * text.
 */
using System;
using Microsoft.AppCenter.Crashes;
using ELBEREN.CustomRenderers;
using ELBEREN.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ELBEREN.CustomRenderers.ExtendedButton), typeof(ExtendedButton_droid))]
namespace ELBEREN.Droid.Renderers
{
    public class ExtendedButton_droid : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            try
            {
                // Styling is applied when OldElement is null, that is, when an element is first
                // attached rather than swapped. An exception, such as a missing font asset, is
                // logged and skips the steps after it.
                if (e.OldElement == null)
                {
                    this.Control.Background = null;
                    this.Control.Typeface = Android.Graphics.Typeface.CreateFromAsset(global::Xamarin.Forms.Forms.Context.Assets, "Fonts/Roboto-Regular.ttf");
                    this.Control.SetAllCaps(false);

                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
