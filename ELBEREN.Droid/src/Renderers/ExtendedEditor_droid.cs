/*
 * When an ExtendedEditor is first attached, strips the native background, sets the Roboto Regular
 * font, takes the Small named size for Entry as the text size and caps input at the element's
 * MaxLength.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using Microsoft.AppCenter.Crashes;
using ELBEREN.CustomRenderers;
using ELBEREN.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedEditor), typeof(ExtendedEditor_droid))]
namespace ELBEREN.Droid.Renderers
{
    public class ExtendedEditor_droid : EditorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            try
            {
                if (e.OldElement == null)
                {
                    this.Control.Background = null;
                    this.Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Fonts/Roboto-Regular.ttf");
                    // Convert.ToInt16 rounds to the nearest whole number with ties to even, so
                    // 14.5 becomes 14 and 15.5 becomes 16.
                    this.Control.TextSize = Convert.ToInt16(Device.GetNamedSize(NamedSize.Small, typeof(Entry)));

                    var extendedEditor = e.NewElement as ExtendedEditor;
                    // Input past MaxLength is cut off as it is typed or pasted. An earlier
                    // exception in this block, such as a missing font asset, skips the limit.
                    this.Control.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(extendedEditor.MaxLength) });

                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
