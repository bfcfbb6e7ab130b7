/*
 * Lays out the tiles of the booking options page according to which features are enabled.
 * ArrangeButtons reads four flags from the Shared singleton and runs the first matching branch of
 * an else-if chain. That branch moves named tiles inside ButtonGrid with Grid row, column and span
 * attached properties, hides tiles through IsVisible, and collapses an empty row by setting its
 * height to zero. Most branches end by calling CheckScanButtonFlag. The code-scan setting is read
 * directly only when all four features are off or all four are on.
 */
using Microsoft.AppCenter.Crashes;
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.Utilities;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using TimeZoneConverter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    public partial class BookingOption : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Only the attached properties and visibility named in the matching branch change; every
        /// other tile keeps the position and visibility it already had, from the XAML or from an
        /// earlier call. The fifteen flag combinations tested before the settings checks cover
        /// every case except all four features enabled, which falls through to the last two
        /// branches.
        /// </summary>
        async Task ArrangeButtons()
        {
            // Any exception from the layout calls or the settings lookup is reported with
            // Crashes.TrackError and then swallowed, so the grid stays in whatever partial
            // arrangement it had reached.
            try
            {
                var shared = Shared.Instance;
                // Row 0 is the floor plan row. With only colleague search on, that tile spans both
                // columns and the plain floor plan tile is hidden.
                if (!shared.IsFloorPlanEnabled && shared.IsEnableColleagueSearchOnFloorPlan && shared.IsBookADeskEnabled && shared.IsBookARoomEnabled)
                {
                    Grid.SetRow(frmFloorPlanColleague, 0);
                    Grid.SetColumn(frmFloorPlanColleague, 0);
                    Grid.SetColumnSpan(frmFloorPlanColleague, 2);
                    frmFloorPlan.IsVisible = false;
                    // CheckScanButtonFlag gives My Bookings the scan tile's place when code
                    // scanning is off.
                    CheckScanButtonFlag();
                }
                else if (shared.IsFloorPlanEnabled && !shared.IsEnableColleagueSearchOnFloorPlan && shared.IsBookADeskEnabled && shared.IsBookARoomEnabled)
                {
                    // Mirror of the previous branch: the plain floor plan tile takes the whole of
                    // row 0.
                    Grid.SetRow(frmFloorPlan, 0);
                    Grid.SetColumn(frmFloorPlan, 0);
                    Grid.SetColumnSpan(frmFloorPlan, 2);
                    frmFloorPlanColleague.IsVisible = false;
                    CheckScanButtonFlag();
                }
                else if (!shared.IsFloorPlanEnabled && !shared.IsEnableColleagueSearchOnFloorPlan && shared.IsBookADeskEnabled && shared.IsBookARoomEnabled)
                {
                    // Both floor plan tiles are off, so row 0 is given zero height rather than
                    // hiding each tile; the tiles stay in the grid but take no space.
                    ButtonGrid.RowDefinitions[0].Height = new GridLength(0);
                    CheckScanButtonFlag();
                }
                else if (!shared.IsBookARoomEnabled && shared.IsBookADeskEnabled && shared.IsFloorPlanEnabled && shared.IsEnableColleagueSearchOnFloorPlan)
                {
                    // Room booking is off, so the desk tile widens across both columns of the
                    // booking row, row 1.
                    frmBookRoom.IsVisible = false;
                    Grid.SetRow(frmBookDesk, 1);
                    Grid.SetColumn(frmBookDesk, 0);
                    Grid.SetColumnSpan(frmBookDesk, 2);
                    CheckScanButtonFlag();
                }
                else if (shared.IsBookARoomEnabled && !shared.IsBookADeskEnabled && shared.IsFloorPlanEnabled && shared.IsEnableColleagueSearchOnFloorPlan)
                {
                    // Mirror of the previous branch, with the room tile filling row 1.
                    frmBookDesk.IsVisible = false;
                    Grid.SetRow(frmBookRoom, 1);
                    Grid.SetColumn(frmBookRoom, 0);
                    Grid.SetColumnSpan(frmBookRoom, 2);
                    CheckScanButtonFlag();
                }
                else if (!shared.IsBookARoomEnabled && !shared.IsBookADeskEnabled && shared.IsFloorPlanEnabled && shared.IsEnableColleagueSearchOnFloorPlan)
                {
                    // Both booking tiles are off, so row 1 collapses while both floor plan tiles
                    // keep row 0.
                    ButtonGrid.RowDefinitions[1].Height = new GridLength(0);
                    CheckScanButtonFlag();
                }
                else if (shared.IsFloorPlanEnabled && shared.IsBookADeskEnabled && !shared.IsEnableColleagueSearchOnFloorPlan && !shared.IsBookARoomEnabled)
                {
                    // With floor plan and desk only, the desk tile moves up to column 1 of row 0,
                    // the slot the hidden colleague tile leaves free. Both remaining tiles then
                    // share one row and row 1 can collapse.
                    Grid.SetRow(frmBookDesk, 0);
                    Grid.SetColumn(frmBookDesk, 1);
                    frmFloorPlanColleague.IsVisible = false;
                    ButtonGrid.RowDefinitions[1].Height = new GridLength(0);
                    CheckScanButtonFlag();
                }
                else if (!shared.IsFloorPlanEnabled && !shared.IsBookADeskEnabled && shared.IsEnableColleagueSearchOnFloorPlan && shared.IsBookARoomEnabled)
                {
                    // With colleague search and room only, the floor plan tile is hidden and the
                    // room tile takes column 0 of row 0, so row 1 can collapse.
                    frmFloorPlan.IsVisible = false;
                    Grid.SetRow(frmBookRoom, 0);
                    Grid.SetColumn(frmBookRoom, 0);
                    ButtonGrid.RowDefinitions[1].Height = new GridLength(0);
                    CheckScanButtonFlag();
                }
                else if (!shared.IsFloorPlanEnabled && !shared.IsBookADeskEnabled && !shared.IsEnableColleagueSearchOnFloorPlan && !shared.IsBookARoomEnabled)
                {
                    // No feature tiles are enabled. The setting is compared case-sensitively with
                    // the exact string "False", so any other value takes the else path and keeps
                    // the scan tile.
                    if (AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_AllowedCodeScan") == "False")
                    {
                        // Scan is disallowed, so My Bookings alone fills row 1 across both columns
                        // and row 0 collapses.
                        Grid.SetRow(frmMyBooking, 1);
                        Grid.SetColumn(frmMyBooking, 0);
                        Grid.SetColumnSpan(frmMyBooking, 2);
                        frmScan.IsVisible = false;
                        ButtonGrid.RowDefinitions[0].Height = new GridLength(0);
                    }
                    else
                    {
                        // Scan is allowed, so My Bookings moves to row 0 and scan sits in row 2,
                        // each spanning both columns. Row 1 collapses, leaving two full-width
                        // tiles.
                        Grid.SetRow(frmMyBooking, 0);
                        Grid.SetColumn(frmMyBooking, 0);
                        Grid.SetColumnSpan(frmMyBooking, 2);
                        Grid.SetRow(frmScan, 2);
                        Grid.SetColumn(frmScan, 0);
                        Grid.SetColumnSpan(frmScan, 2);
                        frmFloorPlan.IsVisible = false;
                        frmFloorPlanColleague.IsVisible = false;
                        ButtonGrid.RowDefinitions[1].Height = new GridLength(0);
                    }
                }
                else if (shared.IsFloorPlanEnabled && !shared.IsBookADeskEnabled && !shared.IsEnableColleagueSearchOnFloorPlan && shared.IsBookARoomEnabled)
                {
                    // Same pattern as the floor plan and desk case, with the room tile taking
                    // column 1 of row 0 beside the floor plan tile.
                    Grid.SetRow(frmBookRoom, 0);
                    Grid.SetColumn(frmBookRoom, 1);
                    frmFloorPlanColleague.IsVisible = false;
                    ButtonGrid.RowDefinitions[1].Height = new GridLength(0);
                    CheckScanButtonFlag();
                }
                else if (!shared.IsFloorPlanEnabled && shared.IsBookADeskEnabled && shared.IsEnableColleagueSearchOnFloorPlan && !shared.IsBookARoomEnabled)
                {
                    // With colleague search and desk only, the desk tile takes column 0 of row 0
                    // where the hidden floor plan tile was, and row 1 collapses.
                    Grid.SetRow(frmBookDesk, 0);
                    Grid.SetColumn(frmBookDesk, 0);
                    frmFloorPlan.IsVisible = false;
                    ButtonGrid.RowDefinitions[1].Height = new GridLength(0);
                    CheckScanButtonFlag();
                }
                else if (shared.IsFloorPlanEnabled && !shared.IsEnableColleagueSearchOnFloorPlan && !shared.IsBookADeskEnabled && !shared.IsBookARoomEnabled)
                {
                    // Each of these four branches has exactly one feature tile left. It is placed
                    // in row 0 spanning both columns, the other floor plan tile is hidden, and row
                    // 1 collapses.
                    Grid.SetRow(frmFloorPlan, 0);
                    Grid.SetColumn(frmFloorPlan, 0);
                    Grid.SetColumnSpan(frmFloorPlan, 2);
                    frmFloorPlanColleague.IsVisible = false;
                    ButtonGrid.RowDefinitions[1].Height = new GridLength(0);
                    CheckScanButtonFlag();
                }
                else if (!shared.IsFloorPlanEnabled && shared.IsEnableColleagueSearchOnFloorPlan && !shared.IsBookADeskEnabled && !shared.IsBookARoomEnabled)
                {
                    Grid.SetRow(frmFloorPlanColleague, 0);
                    Grid.SetColumn(frmFloorPlanColleague, 0);
                    Grid.SetColumnSpan(frmFloorPlanColleague, 2);
                    frmFloorPlan.IsVisible = false;
                    ButtonGrid.RowDefinitions[1].Height = new GridLength(0);
                    CheckScanButtonFlag();
                }
                else if (!shared.IsFloorPlanEnabled && !shared.IsEnableColleagueSearchOnFloorPlan && shared.IsBookADeskEnabled && !shared.IsBookARoomEnabled)
                {
                    // The desk tile moves up from the booking row into row 0. Both floor plan
                    // tiles are hidden, since row 0 would otherwise hold nothing.
                    Grid.SetRow(frmBookDesk, 0);
                    Grid.SetColumn(frmBookDesk, 0);
                    frmFloorPlanColleague.IsVisible = false;
                    frmFloorPlan.IsVisible = false;
                    Grid.SetColumnSpan(frmBookDesk, 2);
                    ButtonGrid.RowDefinitions[1].Height = new GridLength(0);
                    CheckScanButtonFlag();
                }
                else if (!shared.IsFloorPlanEnabled && !shared.IsEnableColleagueSearchOnFloorPlan && !shared.IsBookADeskEnabled && shared.IsBookARoomEnabled)
                {
                    Grid.SetRow(frmBookRoom, 0);
                    Grid.SetColumn(frmBookRoom, 0);
                    Grid.SetColumnSpan(frmBookRoom, 2);
                    frmFloorPlanColleague.IsVisible = false;
                    frmFloorPlan.IsVisible = false;
                    ButtonGrid.RowDefinitions[1].Height = new GridLength(0);
                    CheckScanButtonFlag();
                }
                else if (AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_AllowedCodeScan") == "False")
                {
                    Grid.SetRow(frmMyBooking, 2);
                    Grid.SetColumn(frmMyBooking, 0);
                    Grid.SetColumnSpan(frmMyBooking, 2);
                    frmScan.IsVisible = false;
                }
                else
                {
                    // Default two-by-three grid: floor plan tiles on row 0, booking tiles on row
                    // 1, My Bookings and scan on row 2.
                    Grid.SetRow(frmFloorPlan, 0);
                    Grid.SetColumn(frmFloorPlan, 0);
                    Grid.SetRow(frmFloorPlanColleague, 0);
                    Grid.SetColumn(frmFloorPlanColleague, 1);
                    Grid.SetRow(frmBookRoom, 1);
                    Grid.SetColumn(frmBookRoom, 0);
                    Grid.SetRow(frmBookDesk, 1);
                    Grid.SetColumn(frmBookDesk, 1);
                    Grid.SetRow(frmMyBooking, 2);
                    Grid.SetColumn(frmMyBooking, 0);
                    Grid.SetRow(frmScan, 2);
                    Grid.SetColumn(frmScan, 1);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
