/*
 * Android renderer for the extended search bar. On first attachment it clears the native
 * background and makes the inner search plate transparent, reporting any exception to App Center
 * Crashes.
 */
using System;
using Microsoft.AppCenter.Crashes;
using ELBEREN.CustomRenderers;
using ELBEREN.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(ExtendedSearchBar), typeof(ExtendedSearchBar_droid))]

namespace ELBEREN.Droid.Renderers
{
    public class ExtendedSearchBar_droid : SearchBarRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);

            try
            {
                if (e.OldElement == null)
                {
                    Control.Background = null;

                    // The plate view is found at runtime through the platform resource name
                    // android:id/search_plate.
                    var PlateId = this.Resources.GetIdentifier("android:id/search_plate", null, null);
                    Control.FindViewById(PlateId).SetBackgroundColor(AColor.Transparent);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
