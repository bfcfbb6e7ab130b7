/*
 * When an ExtendedTableView is first attached, removes the native list background and hides the
 * row separators by clearing the divider's colour filter and setting the divider height to zero.
 * An exception is logged to App Center.
 */
using System;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ELBEREN.CustomRenderers.ExtendedTableView), typeof(ExtendedTableView_droid))]
namespace ELBEREN.Droid.Renderers
{
    public class ExtendedTableView_droid : TableViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            base.OnElementChanged(e);

            try
            {
                if (e.OldElement == null)
                {
                    this.Control.Background = null;
                    this.Control.Divider.ClearColorFilter();
                    this.Control.DividerHeight = 0;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
