/*
 * Builds the display pieces of the scan detail page: a grid of resource feature icons, a resource
 * item mapped from a scan response, a picker of extension durations, and a flip animation that
 * switches between two time views. ConvertScanResponseToResourceItem turns UTC times from the
 * server into the user's time zone through the IDeviceInfoService dependency. When
 * Shared.Instance.WebAppVersion is at least GeneralConstants.AppVersion_V9100, it also converts
 * the end time into the selected property's zone. The same version check decides which face
 * FlipText falls back to. The icon handler, the mapper and the picker builder catch their
 * exceptions and report them with Crashes.TrackError rather than letting them reach the UI.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ELBEREN.Contracts;
using ELBEREN.CustomRenderers;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Models.Scan;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using NodaTime;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Version = System.Version;

namespace ELBEREN.Views
{
    public partial class ScanDetail : ContentPage
    {
        /// <summary>
        /// Rebuilds the feature area whenever its binding context changes. Children are cleared
        /// first so a reused layout never keeps icons from an earlier context, then icons are laid
        /// out five per horizontal row. If the context is not a non-empty List&lt;FeatureIcon&gt;,
        /// the separate feature view is hidden instead.
        /// </summary>
        private void StackLayout_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                var featureLayout = sender as StackLayout;
                featureLayout.Children.Clear();
                if (featureLayout.BindingContext is List<FeatureIcon> featureIcons && featureIcons.Count > 0)
                {
                    StackLayout stackLayout = null;
                    int count = 0;
                    foreach (var featureIcon in featureIcons)
                    {
                        // A new row starts at every fifth icon; for example, 7 icons give a row of
                        // 5 and a row of 2.
                        if (count % 5 == 0)
                        {
                            stackLayout = new StackLayout()
                            {
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                            };
                            featureLayout.Children.Add(stackLayout);
                        }
                        var stack = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Spacing = 5,
                            Margin = 5,
                        };
                        if (stackLayout != null)
                        {
                            stackLayout.Children.Add(stack);
                        }
                        // An icon with no material font glyph name falls back to an image loaded
                        // from the API's FeatureIcons path using ImageFileUrl. Otherwise the glyph
                        // text is drawn with the "Material" font family in the same 20 by 20 box.
                        if (string.IsNullOrEmpty(featureIcon.ResourceFeatureMaterialIconName))
                        {
                            stack.Children.Add(new Image()
                            {
                                VerticalOptions = LayoutOptions.Start,
                                HorizontalOptions = LayoutOptions.Center,
                                HeightRequest = 20,
                                WidthRequest = 20,
                                Aspect = Aspect.AspectFit,
                                Source = Models.Shared.Instance.ApiUrl + "/api/Image/FeatureIcons/" + featureIcon.ImageFileUrl
                            });
                        }
                        else
                        {
                            stack.Children.Add(new Label()
                            {
                                VerticalOptions = LayoutOptions.Start,
                                HorizontalOptions = LayoutOptions.Center,
                                HeightRequest = 20,
                                WidthRequest = 20,
                                Text = featureIcon.ResourceFeatureMaterialIconName,
                                FontFamily = "Material"
                            });
                        }
                        // The name label is truncated at the tail so long names keep within the
                        // cell's width.
                        stack.Children.Add(new Label()
                        {
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.Center,
                            Text = featureIcon.FeatureIconName,
                            TextColor = Color.Black,
                            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                            FontAttributes = FontAttributes.None,
                            LineBreakMode = LineBreakMode.TailTruncation,
                        });
                        count++;
                    }
                }
                else
                {
                    // With no icons to show, the whole feature view is hidden rather than left as
                    // an empty area.
                    feature.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a sender that is not a StackLayout, is only reported, and
                // the layout stays as far as it was built.
                Crashes.TrackError(ex);
            }
        }

        protected override void OnDisappearing()
        {
            // Leaving the page returns to the home page only when moveToHome was set beforehand.
            if (moveToHome)
                PageHelper.RedirectToHome();
        }

        /// <summary>
        /// Maps a scan response to a ResourceItem for display. If any step throws, the error is
        /// reported and the item is still returned, holding only the fields set before the failure.
        /// </summary>
        public ResourceItem ConvertScanResponseToResourceItem(ScanResponse response)
        {
            ResourceItem resourceItem = new ResourceItem();
            try
            {
                resourceItem.ResourceId = response.ResourceLite.ResourceId;
                resourceItem.ResourceName = response.ResourceLite.ResourceName;
                if (response.StartTime != null)
                {
                    // The start time is converted to the user's zone once for StartTime and again
                    // for BookingDate. Its TimeOfDay and Date are kept apart, so a start just
                    // before midnight UTC can fall on a different BookingDate than its UTC date.
                    resourceItem.StartTime = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(response.StartTime.Value, Shared.Instance.UserSpecificTimeZoneInfo).TimeOfDay;
                    resourceItem.BookingDate = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(response.StartTime.Value, Shared.Instance.UserSpecificTimeZoneInfo).Date;
                }
                if (response.FinishTime != null)
                {
                    resourceItem.EndTime = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(response.FinishTime.Value, Shared.Instance.UserSpecificTimeZoneInfo).TimeOfDay;
                    // ReverseEndTime, the end time in the selected property's zone, is only filled
                    // when the web app version parses and is at least AppVersion_V9100. With a
                    // version that is unparsable or older, it keeps its default value.
                    if (Version.TryParse(Shared.Instance.WebAppVersion, out Version webAppVersion))
                    {
                        Version propertyTimeZoneVersion = new Version(GeneralConstants.AppVersion_V9100);

                        if (webAppVersion >= propertyTimeZoneVersion)
                        {
                            resourceItem.ReverseEndTime = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(response.FinishTime.Value, Shared.Instance.SelectedPropertyTimeZone).TimeOfDay;
                        }
                    }
                }
                resourceItem.RefrenceNumber = response.ReferenceNumber;
                resourceItem.Notes = response.ResourceLite.ResourceDescription;
                resourceItem.Floor = response.ResourceLite.Floor;
                resourceItem.PropertyName = response.ResourceLite.PropertyName;
                // MaxCapacity is stored as text.
                resourceItem.MaxCapacity = response.ResourceLite.MaxCapacity.ToString();
                resourceItem.ImageFileUrl = response.ResourceLite.ImageFileUrl;
                resourceItem.IsRequireAuth = response.ResourceLite.IsRequireAuth;
                // The feature icons are copied into new objects so the item does not share
                // instances with the response. A null FeatureIcons list leaves the item's list null.
                resourceItem.FeatureIcons = response.ResourceLite.FeatureIcons?.Select(s => new FeatureIcon { FeatureIconName = s.FeatureIconName, ImageFileUrl = s.ImageFileUrl, ToolTip = s.ToolTip, ResourceFeatureMaterialIconName = s.ResourceFeatureMaterialIconName }).ToList();
                resourceItem.BookingitemId = response.BookingItemId;
                resourceItem.ResourceAvailableForNextMinutes = response.ResourceAvailableForNextMinutes;
                // Converted unconditionally, unlike the start and finish times, which are checked
                // for null first.
                resourceItem.AvailableUptoDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUTCToUserSpecificDate(response.AvailableUptoDateTime, Shared.Instance.UserSpecificTimeZoneInfo);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return resourceItem;
        }

        /// <summary>
        /// Fills the extendHours picker with extension durations in 15-minute steps, from the time
        /// of day in inputTime up to 23:45 the same day. Durations are formatted as "HH:mm" clock
        /// times on today's date, so 75 minutes shows as 01:15. The first entries (00:00 to 00:45)
        /// take the IntervalHR suffix and later ones take IntervalHRs, and the first entry is
        /// preselected.
        /// </summary>
        public void ExtendHoursLeft(TimeSpan inputTime)
        {
            try
            {
                var start = DateTime.Today;

                List<string> items = new List<string>();
                // Only the Hours component is used, so any Days part of inputTime is ignored.
                int hours = Convert.ToInt16(inputTime.Hours);

                // Logic for cutting the minutes
                int min = 0;
                // The minutes are rounded up to the next quarter hour (min). timeCells is how many
                // 15-minute cells to drop from the whole-hour count so the list still ends at
                // 23:45. count is how many quarter hours remain when the hour is 23.
                int timeCells = 4;
                int count = 4;
                if (inputTime.Minutes == 0)
                {
                    min = 0;
                    timeCells = 4;
                    count = 4;
                }
                else if (inputTime.Minutes > 0 && inputTime.Minutes <= 15)
                {
                    min = 15;
                    timeCells = 5;
                    count = 3;
                }
                else if (inputTime.Minutes > 15 && inputTime.Minutes <= 30)
                {
                    // At this range the remaining hours end in .5, which Convert.ToInt32 rounds to
                    // the even neighbour. For 10:20 it gives 13.5 → 14, so 6 cells are dropped: 50
                    // entries from 01:00 to 13:15, and 10:30 + 13:15 = 23:45. For 11:20 it gives
                    // 12.5 → 12, so only 2 are dropped: 46 entries, last 12:15.
                    if (hours % 2 == 1)
                    {
                        min = 30;
                        timeCells = 2;
                        count = 2;
                    }
                    else
                    {
                        min = 30;
                        timeCells = 6;
                        count = 2;
                    }

                }
                else if (inputTime.Minutes > 30 && inputTime.Minutes <= 45)
                {
                    min = 45;
                    timeCells = 3;
                    count = 1;
                }
                else if (inputTime.Minutes > 45 && inputTime.Minutes <= 59)
                {
                    // Past 45 minutes the start counts as the next full hour, but bookingStart
                    // stays on the current hour, and the extra dropped cells make up for it. For
                    // 10:50: 14 hours, 56 - 8 = 48 entries, last 12:45, which reaches 23:45 from
                    // 11:00.
                    min = 0;
                    timeCells = 8;
                    count = 1;
                }

                DateTime bookingStart = DateTime.Today.Add(new TimeSpan(hours, min, 0));
                DateTime bookingEnd = DateTime.Today.Add(new TimeSpan(24, 0, 0));

                TimeSpan span = bookingEnd.Subtract(bookingStart);
                double hoursRemain = span.TotalHours;
                int factor = 4;
                // In the last hour only the quarter hours left before 23:45 are offered, and the
                // second list is skipped. For example, 23:10 rounds to 23:15, and count 3 gives
                // 00:00, 00:15 and 00:30.
                if (hours == 23)
                {
                    factor = count;
                }
                // Each entry is x × 15 minutes added to midnight, so the first one is always
                // 00:00.
                foreach (DateTime dateTime in Enumerable.Range(0, factor).Select(x => start.AddMinutes(x * 15)))
                {
                    items.Add(dateTime.ToString("HH:mm") + " " + scanViewModel.IntervalHR);
                }

                if (hours < 23)
                {
                    // Entries continue from x = 4 (01:00) for hoursRemain × 4 - timeCells more
                    // steps. For 10:00 that is 14 × 4 - 4 = 52 entries, 01:00 to 13:45.
                    foreach (DateTime dateTime in Enumerable.Range(4, Convert.ToInt32(hoursRemain) * 4 - timeCells).Select(x => start.AddMinutes(x * 15)))
                    {
                        items.Add(dateTime.ToString("HH:mm") + " " + scanViewModel.IntervalHRs);
                    }
                }
                extendHours.ItemsSource = items;
                extendHours.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Turns flipFrame edge-on and, while it is edge-on, swaps which of frontFrame and
        /// backFrame is visible and sets timeText to match. It then turns the frame back, each half
        /// taking 250 ms. timeText.Text holds the current face between calls.
        /// </summary>
        async Task FlipText()
        {
            await flipFrame.RotateYTo(90, 250, Easing.SinIn);
            // Jumping to -90 makes the second half rotate in from the opposite side instead of
            // reversing the first half.
            flipFrame.RotationY = -90;
            Version propertyTimeZoneVersion;
            // With a version at or above AppVersion_V9100, any text other than
            // SelectedPropertyTimeText, blank included, flips to the back face. With an older or
            // blank version, any text other than MyTimeText flips to the front. When timeText
            // holds one of the two constants, every branch simply toggles.
            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                Version webAppVersion = new Version(Shared.Instance.WebAppVersion);
                propertyTimeZoneVersion = new Version(GeneralConstants.AppVersion_V9100);

                if (webAppVersion >= propertyTimeZoneVersion)
                {
                    if (!string.IsNullOrWhiteSpace(timeText.Text) && timeText.Text == GeneralConstants.SelectedPropertyTimeText)
                    {
                        frontFrame.IsVisible = true;
                        backFrame.IsVisible = false;
                        timeText.Text = GeneralConstants.MyTimeText;

                    }
                    else
                    {
                        frontFrame.IsVisible = false;
                        backFrame.IsVisible = true;
                        timeText.Text = GeneralConstants.SelectedPropertyTimeText;
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(timeText.Text) && timeText.Text == GeneralConstants.MyTimeText)
                    {
                        frontFrame.IsVisible = false;
                        backFrame.IsVisible = true;
                        timeText.Text = GeneralConstants.SelectedPropertyTimeText;
                    }
                    else
                    {
                        frontFrame.IsVisible = true;
                        backFrame.IsVisible = false;
                        timeText.Text = GeneralConstants.MyTimeText;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(timeText.Text) && timeText.Text == GeneralConstants.MyTimeText)
                {
                    frontFrame.IsVisible = false;
                    backFrame.IsVisible = true;
                    timeText.Text = GeneralConstants.SelectedPropertyTimeText;
                }
                else
                {
                    frontFrame.IsVisible = true;
                    backFrame.IsVisible = false;
                    timeText.Text = GeneralConstants.MyTimeText;
                }
            }
            await flipFrame.RotateYTo(0, 250, Easing.SinOut);
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // The call is not awaited, so the handler returns at once, and a tap during a running
            // flip starts another flip immediately.
            FlipText();
        }
    }
}
