/*
 * Android renderer for the extended label. On first attachment it drops the native background and
 * applies the bundled Roboto font. It underlines the text when the element's IsUnderlined is set,
 * and reports any exception to App Center Crashes.
 */
using System;
using Android.Graphics;
using Microsoft.AppCenter.Crashes;
using ELBEREN.CustomRenderers;
using ELBEREN.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedLabel), typeof(ExtendedLabel_droid))]

namespace ELBEREN.Droid.Renderers
{
    public class ExtendedLabel_droid : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            try
            {
                if (e.OldElement == null)
                {
                    Control.Background = null;
                    Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Fonts/Roboto-Regular.ttf");
                    var element = (ExtendedLabel)Element;

                    if (element.IsUnderlined)
                    {
                        // Assigning the flags replaces any existing paint flags rather than adding
                        // the underline to them.
                        Control.PaintFlags = PaintFlags.UnderlineText;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
