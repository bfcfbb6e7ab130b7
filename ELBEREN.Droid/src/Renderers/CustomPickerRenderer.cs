/*
 * Gives a CustomPicker whose Image is set a native background of two layers: a black stroked
 * outline, and the named drawable scaled to 50×50 pixels and pinned to the right edge.
 * OnElementChanged builds this through AddPickerStyle, which takes the icon from GetDrawable.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using ELBEREN.CustomRenderers;
using ELBEREN.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomPicker), typeof(CustomPickerRenderer))]
namespace ELBEREN.Droid.Renderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        private const Int32 PaddingValue = 10;
        public CustomPickerRenderer(Context context) : base(context) { }
        public CustomPicker ElementVal { get; set; }
        public LayerDrawable AddPickerStyle(string imagePath)
        {
            //Style
            var gd = new ShapeDrawable();
            gd.Paint.Color = Android.Graphics.Color.Black;
            gd.SetPadding(PaddingValue, PaddingValue, PaddingValue, PaddingValue);
            gd.Paint.SetStyle(Paint.Style.Stroke);

            var background = new LayerDrawable(new Drawable[] { gd, GetDrawable(imagePath) });
            background.SetLayerInset(0, 0, 0, 0, 0);

            return background;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            this.ElementVal = (CustomPicker)this.Element;

            // The && chain short-circuits, so ElementVal.Image is read only after Element is known
            // to be non-null. A picker without an Image keeps the default background.
            if (Control != null && this.Element != null && !string.IsNullOrEmpty(ElementVal.Image)) this.Control.Background = AddPickerStyle(this.ElementVal.Image);
        }

        private BitmapDrawable GetDrawable(String imagePath)
        {
            // imagePath is a drawable resource name, not a file path. The resource must be a
            // bitmap, because it is cast to BitmapDrawable.
            var resourceId = this.Resources.GetIdentifier(imagePath, "drawable", Context.PackageName);
            var bitmap = ((BitmapDrawable)ContextCompat.GetDrawable(Context, resourceId)).Bitmap;

            return new BitmapDrawable(this.Resources, Bitmap.CreateScaledBitmap(bitmap, 50, 50, true))
            {
                Gravity = Android.Views.GravityFlags.Right
            };
        }
    }
}
