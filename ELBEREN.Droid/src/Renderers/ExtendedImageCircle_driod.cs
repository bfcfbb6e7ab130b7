/*
 * Draws an ImageCircle's image clipped to a circle, with a thin white ring on top. DrawChild clips
 * the canvas to the circle, lets the base renderer draw the image, restores the canvas and strokes
 * the ring. OnElementChanged switches old Android versions to software rendering so the clip
 * works.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using FFImageLoading.Forms.Platform;
using Microsoft.AppCenter.Crashes;
using ELBEREN.CustomRenderers;
using ELBEREN.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Path = Android.Graphics.Path;

[assembly: ExportRenderer(typeof(ImageCircle), typeof(ExtendedImageCircle_driod))]
namespace ELBEREN.Droid.Renderers
{
    public class ExtendedImageCircle_driod : ImageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e) //Normal forms Image rendering
        {

            base.OnElementChanged(e);

            try
            {
                // Below API level 18, Canvas.clipPath is not supported with hardware acceleration,
                // so the view falls back to a software layer.
                if (e.OldElement == null && (int)Android.OS.Build.VERSION.SdkInt < 18)
                {
                    SetLayerType(LayerType.Software, null);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override bool DrawChild(Canvas canvas, Android.Views.View child, long drawingTime)
        {
            try
            {
                // Uses integer maths. For a 200×150 view the radius is 150/2 = 75, less 10/2 gives
                // 70, centred at (100, 75).
                var radius = Math.Min(Width, Height) / 2;
                var strokeWidth = 10;
                radius -= strokeWidth / 2;

                //Path
                var path = new Path();
                path.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);

                // Save and Restore confine the circular clip to the image, so neither the ring
                // drawn afterwards nor later drawing is clipped.
                canvas.Save();
                canvas.ClipPath(path);

                var result = base.DrawChild(canvas, child, drawingTime);
                canvas.Restore();

                //Path
                path = new Path();
                path.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);

                //Create the stroke
                var paint = new Paint();
                paint.AntiAlias = true;
                paint.StrokeWidth = 5;
                paint.SetStyle(Paint.Style.Stroke);
                paint.Color = Android.Graphics.Color.White;

                canvas.DrawPath(path, paint);

                //Cleanup
                paint.Dispose();
                path.Dispose();

                return result;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            // On an exception the child is drawn through the base renderer without the circle clip
            // or the ring.
            return base.DrawChild(canvas, child, drawingTime);
        }
    }
}
