/*
 * Replaces the native EditText background of ExtendedBorderlessEntry with a transparent colour,
 * which removes Android's default underline and leaves the entry borderless.
 */
using ELBEREN.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ELBEREN.CustomRenderers.ExtendedBorderlessEntry), typeof(ExtendedBorderlessEntry_droid))]
namespace ELBEREN.Droid.Renderers
{
    public class ExtendedBorderlessEntry_droid : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e); 

            if (Control != null)
            {
                this.Control.Background = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);
            }
        }
    }
}
