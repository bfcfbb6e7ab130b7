/*
 * Android renderer for the extended entry. On first attachment it removes the native background
 * and sets the Roboto font, medium size and black text. It then caps input length from the
 * element's MaxLength. Any exception raised here is reported to App Center Crashes instead of
 * propagating.
 */
using System;
using Android.Graphics;
using Android.Text;
using Microsoft.AppCenter.Crashes;
using ELBEREN.CustomRenderers;
using ELBEREN.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedEntry), typeof(ExtendedEntry_droid))]

namespace ELBEREN.Droid.Renderers
{
    public class ExtendedEntry_droid : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            try
            {
                if (e.OldElement == null)
                {
                    Control.Background = null;
                    Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Fonts/Roboto-Regular.ttf");
                    Control.TextSize = (float)Device.GetNamedSize(NamedSize.Medium, typeof(Entry));
                    Control.SetTextColor(Android.Graphics.Color.Black);
                }

                var extendedEntry = e.NewElement as ExtendedEntry;
                // The length filter is set on every element change, not only the first, so a new
                // element's MaxLength replaces the previous cap.
                Control.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(extendedEntry.MaxLength) });
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }
    }
}
