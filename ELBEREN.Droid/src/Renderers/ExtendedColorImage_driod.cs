/*
 * Tints a ColorImage with its TintColor. The colour is applied when the renderer first gets an
 * element and again whenever TintColorProperty changes. Color.Default clears the filter so the
 * image shows its own colours.
 */
using System.ComponentModel;
using Android.Graphics;
using ELBEREN.CustomRenderers;
using ELBEREN.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ColorImage), typeof(ExtendedColorImage_driod))]
namespace ELBEREN.Droid.Renderers
{
    public class ExtendedColorImage_driod : ImageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);

            if(e.NewElement != null && this.Control != null)
            {
                this.UpdateTintColor();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if(e.PropertyName == ColorImage.TintColorProperty.PropertyName)
            {
                this.UpdateTintColor();
            }
        }

        private void UpdateTintColor()
        {
            var element = this.Element as ColorImage;
            if(element != null && element.TintColor != Xamarin.Forms.Color.Default)
            {
                // SrcIn keeps the image's alpha and replaces its colours with the tint, so a dark
                // icon on a transparent background becomes a solid icon in TintColor.
                this.Control.SetColorFilter(element.TintColor.ToAndroid(), PorterDuff.Mode.SrcIn);
            }
            else
            {
                this.Control.ClearColorFilter();
            }
        }
    }
}
