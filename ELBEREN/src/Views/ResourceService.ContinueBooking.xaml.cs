/*
 * Handles the Continue action on the resource service page: it reads the selected add-ons from the
 * page's view model, widens the resource setup and breakdown minutes to cover them, checks stock,
 * stores the result in Shared.Instance and then either pushes a ResourceBooking page or books at
 * once. The route is chosen from three Shared.Instance flags and from comparing the web app
 * version with GeneralConstants.AppVersion_V8200. SubmitBooking(string) and DeskBooking both fill
 * the ResourceDetailViewModel property, then book or update through it and replace the main page
 * with BookingConfirmation. Any exception is sent to App Center Crashes instead of being shown to
 * the user.
 */
using System;
using System.Linq;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ELBEREN.ViewModels;
using CommonServiceLocator;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;

using ELBEREN.Utilities;
using Version = System.Version;

namespace ELBEREN.Views
{
    public partial class ResourceService : ContentPage
    {
        /// <summary>
        /// Runs only when the user may book add-ons, and then follows one of three cases: add-ons
        /// are selected, the view model reports that no add-ons were found, or the user agrees in a
        /// prompt to go on without add-ons. Each case sets Shared.Instance.Addons and
        /// ResourceBookingItemId before it routes the booking.
        /// </summary>
        private async void Continue_Clicked(object sender, EventArgs e)
        {
            try
            {
                // When CanBookAddon is false the handler ends without doing anything.
                if (Shared.Instance.User.CanBookAddon)
                {
                    // SelectMany flattens the grouped add-on lists. The result is a deferred
                    // query, so Count, Min, Max and Join each enumerate it again, and what is
                    // stored in Shared.Instance.Addons later is this query, not a list.
                    var selectedAddons = viewModel.Addons.SelectMany(g => g.Where(a => a.IsSelected));
                    if (selectedAddons.Count() > 0)
                    {
                        // Unary minus binds before ??, so a null Setup gives zero minutes. For
                        // example, a 09:00 start with Setup 15 gives a setupTimeStart of 08:45.
                        var setupTimeStart = Shared.Instance.SearchCriteria.StartTime.Add(new TimeSpan(0, -viewModel.Resource.Setup ?? 0, 0));
                        // The resource's own breakdown minutes are added to the search end time,
                        // and a null Breakdown counts as zero.
                        var breakTimeEnd = Shared.Instance.SearchCriteria.EndTime.Add(new TimeSpan(0, viewModel.Resource.Breakdown ?? 0, 0));
                        var warningAlert = false;
                        // Picks the earliest point at which any selected add-on begins its own
                        // setup. For example, an add-on starting at 09:00 with Setup 30 gives
                        // 08:30.
                        var earliestSetup = selectedAddons.Min(a => a.StartTime.Add(new TimeSpan(0, -a.Setup ?? 0, 0)));
                        if (earliestSetup < setupTimeStart)
                        {
                            // If Setup is null, it counts as zero before the gap is added.
                            viewModel.Resource.Setup = (viewModel.Resource.Setup ?? 0) + (int)(setupTimeStart.TotalMinutes - earliestSetup.TotalMinutes);
                            // Continuing the example, the gap between 08:45 and 08:30 is 15
                            // minutes, so Setup goes from 15 to 30 and the flag is raised.
                            warningAlert = true;
                        }
                        // This takes the Max of the add-on breakdown ends, so the latest-ending
                        // add-on is compared with the resource breakdown end.
                        var latestBreak = selectedAddons.Max(a => a.EndTime.Add(new TimeSpan(0, a.Breakdown ?? 0, 0)));
                        // Here an add-on that finishes after the resource breakdown end widens
                        // Breakdown (null counting as zero) by the difference in minutes. The cast
                        // to int drops any fractional minute.
                        if (latestBreak > breakTimeEnd)
                        {
                            // For example, a 17:00 end with Breakdown 10 gives 17:10. An add-on
                            // ending at 17:00 with Breakdown 25 reaches 17:25, so Breakdown grows
                            // by 15 to 25.
                            viewModel.Resource.Breakdown = (viewModel.Resource.Breakdown ?? 0) + (int)(latestBreak.TotalMinutes - breakTimeEnd.TotalMinutes);
                            warningAlert = true;
                        }
                        if (warningAlert)
                        {
                            // Only one warning is shown, even if both setup and breakdown were
                            // widened. It appears before the inventory check.
                            await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Service_WarnSetUpBreakDownTime, MessageConstants.Alert_Ok);
                        }
                        // A null or empty result means every selected add-on is in stock, and the
                        // flow goes on.
                        IList<KeyValuePair<string, bool>> addonWithInventory = await viewModel.CheckInventory();
                        if (addonWithInventory != null && addonWithInventory.Count > 0)
                        {
                            // Matches each returned key against AddOnId, whatever the pair's bool
                            // value, and joins the distinct names with a comma and a line break.
                            // If no key matches a selected add-on, Aggregate has no element and
                            // throws, and the outer catch records the exception.
                            var outOfStockAddons = addonWithInventory.Join(
                                selectedAddons,
                                s => s.Key,
                                a => a.AddOnId,
                                (s, a) => a.AddOnName
                            ).Distinct().Aggregate((a1, a2) => { return a1 + "," + Environment.NewLine + a2; });
                            await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Service_OutOfStock + Environment.NewLine + outOfStockAddons, MessageConstants.Alert_Ok);
                            // Leaves the user on this page. Shared.Instance has not been written
                            // yet, so no earlier selection is replaced.
                            return;
                        }
                        // These writes happen only after the stock check passes. The booking page
                        // and the submit methods read both values from Shared.Instance.
                        Shared.Instance.Addons = selectedAddons;
                        Shared.Instance.ResourceBookingItemId = _resourceItem.BookingItemId;
                        // There are three routes: arriving from the floor plan, arriving from My
                        // Bookings, or the default search flow. With a blank WebAppVersion, the
                        // first two do nothing further.
                        if (Shared.Instance.IsFPToMobileServices)
                        {
                            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                            {
                                // System.Version parses dotted numeric text, and text it cannot
                                // parse throws, which the outer catch records.
                                var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                                var appVersion = new Version(GeneralConstants.AppVersion_V8200);
                                if (webAppVersion >= appVersion)
                                {
                                    // On a newer web app, a page is pushed only if the
                                    // edit-booking code flag is true or a floor plan is present.
                                    // Otherwise the handler ends without navigating.
                                    if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking == true)
                                    {
                                        await Navigation.PushAsync(new ResourceBooking(viewModel.Resource));
                                    }
                                    else if (Shared.Instance.FloorPlanToMobile != null)
                                    {
                                        await Navigation.PushAsync(new ResourceBooking(viewModel.Resource));
                                    }
                                }
                                else
                                {
                                    // On an older web app, the booking is submitted straight away
                                    // using the floor plan's title, and no booking page is shown.
                                    SubmitBooking(Shared.Instance.FloorPlanToMobile.Title);
                                    return;
                                }
                            }
                        }
                        else if (Shared.Instance.IsMyBookingsToServices)
                        {
                            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                            {
                                var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                                var appVersion = new Version(GeneralConstants.AppVersion_V8200);
                                // From My Bookings, only an older web app submits directly, using
                                // the existing booking title. A newer one ends without navigating.
                                if (webAppVersion < appVersion)
                                {
                                    SubmitBooking(_resourceItem.BookingTitle);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // In the default flow, a blank WebAppVersion leaves the handler with
                            // nothing done.
                            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                            {
                                var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                                var appVersion = new Version(GeneralConstants.AppVersion_V8200);
                                if (webAppVersion >= appVersion)
                                {
                                    await Navigation.PushAsync(new ResourceBooking(viewModel.Resource));
                                    return;
                                }

                                // This lookup is reached only when the web app is older than the
                                // reference version.
                                string settingValue = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, viewModel.Resource.PropertyId, "Mobile_IsTitleDisplayed");
                                // A desk whose Mobile_IsTitleDisplayed setting parses to false
                                // skips the booking page and is booked at once. Convert.ToBoolean
                                // accepts only "True" or "False", ignoring case, and any other
                                // text throws into the outer catch.
                                if (Shared.Instance.IsDesk && !string.IsNullOrEmpty(settingValue) && !string.IsNullOrEmpty(settingValue) && !Convert.ToBoolean(settingValue))
                                {
                                    DeskBooking(viewModel.Resource);
                                    return;
                                }
                                await Navigation.PushAsync(new ResourceBooking(viewModel.Resource));
                                return;
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(viewModel.CustomeMessage) && viewModel.CustomeMessage == MessageConstants.Service_NoRecordFound)
                    {
                        Shared.Instance.Addons = null;
                        Shared.Instance.ResourceBookingItemId = _resourceItem.BookingItemId;
                        if (Shared.Instance.IsFPToMobileServices)
                        {
                            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                            {
                                var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                                var appVersion = new Version(GeneralConstants.AppVersion_V8200);
                                if (webAppVersion >= appVersion)
                                {
                                    if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking == true)
                                    {
                                        await Navigation.PushAsync(new ResourceBooking(viewModel.Resource));
                                    }
                                    else if (Shared.Instance.FloorPlanToMobile != null)
                                    {
                                        await Navigation.PushAsync(new ResourceBooking(viewModel.Resource));
                                    }
                                }
                                else
                                {
                                    SubmitBooking(Shared.Instance.FloorPlanToMobile.Title);
                                    return;
                                }
                            }
                        }
                        else if (Shared.Instance.IsMyBookingsToServices)
                        {
                            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                            {
                                var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                                var appVersion = new Version(GeneralConstants.AppVersion_V8200);
                                if (webAppVersion < appVersion)
                                {
                                    SubmitBooking(_resourceItem.BookingTitle);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                            {
                                var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                                var appVersion = new Version(GeneralConstants.AppVersion_V8200);
                                if (webAppVersion >= appVersion)
                                {
                                    await Navigation.PushAsync(new ResourceBooking(viewModel.Resource));
                                    return;
                                }

                                string settingValue = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, viewModel.Resource.PropertyId, "Mobile_IsTitleDisplayed");
                                if (Shared.Instance.IsDesk && !string.IsNullOrEmpty(settingValue) && !string.IsNullOrEmpty(settingValue) && !Convert.ToBoolean(settingValue))
                                {
                                    DeskBooking(viewModel.Resource);
                                    return;
                                }
                                await Navigation.PushAsync(new ResourceBooking(viewModel.Resource));
                                return;
                            }
                        }
                    }
                    else if (await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Service_SelectAddon, MessageConstants.Alert_Continue, MessageConstants.Alert_Cancel))
                    {
                        Shared.Instance.Addons = null;
                        Shared.Instance.ResourceBookingItemId = _resourceItem.BookingItemId;
                        if (Shared.Instance.IsFPToMobileServices)
                        {
                            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                            {
                                var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                                var appVersion = new Version(GeneralConstants.AppVersion_V8200);
                                if (webAppVersion >= appVersion)
                                {
                                    if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking == true)
                                    {
                                        await Navigation.PushAsync(new ResourceBooking(viewModel.Resource));
                                    }
                                    else if (Shared.Instance.FloorPlanToMobile != null)
                                    {
                                        await Navigation.PushAsync(new ResourceBooking(viewModel.Resource));
                                    }
                                }
                                else
                                {
                                    SubmitBooking(Shared.Instance.FloorPlanToMobile.Title);
                                    return;
                                }
                            }
                        }
                        else if (Shared.Instance.IsMyBookingsToServices)
                        {
                            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                            {
                                var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                                var appVersion = new Version(GeneralConstants.AppVersion_V8200);
                                if (webAppVersion < appVersion)
                                {
                                    SubmitBooking(_resourceItem.BookingTitle);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                            {
                                var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                                var appVersion = new Version(GeneralConstants.AppVersion_V8200);
                                if (webAppVersion >= appVersion)
                                {
                                    await Navigation.PushAsync(new ResourceBooking(viewModel.Resource));
                                    return;
                                }

                                string settingValue = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, viewModel.Resource.PropertyId, "Mobile_IsTitleDisplayed");
                                if (Shared.Instance.IsDesk && !string.IsNullOrEmpty(settingValue) && !string.IsNullOrEmpty(settingValue) && !Convert.ToBoolean(settingValue))
                                {
                                    DeskBooking(viewModel.Resource);
                                    return;
                                }
                                await Navigation.PushAsync(new ResourceBooking(viewModel.Resource));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from parsing, lookup, navigation or the inventory join all end here. They
                // are recorded, and the user gets no message.
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Books or updates right away through ResourceDetailViewModel, without the booking page.
        /// Callers do not await it and return straight after calling it.
        /// </summary>
        private async void SubmitBooking(string bookingTitle)
        {
            // Sets the page's own view model busy state. It is reset on every path, including the
            // final line after the catch.
            viewModel.IsBusy = true;
            // Resolves the detail view model from the service locator and stores it in the page
            // property that DeskBooking and the parameterless SubmitBooking also use.
            ResourceDetailViewModel = ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();
            ResourceDetailViewModel.Resource = viewModel.Resource;
            ResourceDetailViewModel.BookingTitle = bookingTitle;
            TimeSpanToTimeStringConverter conv = new TimeSpanToTimeStringConverter();
            // Builds a start-end string from the search times in the device's time format.
            ResourceDetailViewModel.BookingTime = conv.ConvertTimeSpanToDeviceTime(Shared.Instance.SearchCriteria.StartTime) + "-" + conv.ConvertTimeSpanToDeviceTime(Shared.Instance.SearchCriteria.EndTime);
            var autoAddonsCount = Shared.Instance.ResourceAutoAddonsList != null && Shared.Instance.ResourceAutoAddonsList.Count > 0 ? Shared.Instance.ResourceAutoAddonsList.Count : 0;
            // Counts the selected add-ons plus the automatic ones. For example, 2 selected and 3
            // automatic give 5, and a null Addons with no automatic list gives 0.
            ResourceDetailViewModel.AddonCount = Shared.Instance.Addons == null ? autoAddonsCount : Shared.Instance.Addons.Count() + autoAddonsCount;

            try
            {
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    var webAppVersion = new Version(Shared.Instance.WebAppVersion);
                    var appVersion = new Version(GeneralConstants.AppVersion_V8200);
                    // Callers reach this method only on an older web app. A newer version, or a
                    // blank one, leads straight to the busy reset.
                    if (webAppVersion < appVersion)
                    {
                        // A floor plan arrival creates a new booking. An edit booking updates the
                        // services of _resourceItem. If neither flag is set, nothing is sent.
                        if (Shared.Instance.IsFPToMobileServices)
                        {
                            var isSuccess = await ResourceDetailViewModel.BookResource();
                            if (isSuccess)
                            {

                                viewModel.IsBusy = false;
                                // Replaces the whole main page rather than pushing, so the user
                                // cannot go back to this page.
                                Application.Current.MainPage = new BookingConfirmation(ResourceDetailViewModel, false);
                            }
                            else
                            {
                                viewModel.IsBusy = false;
                                await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_BookError, MessageConstants.Alert_Ok);
                            }
                        }
                        else if (Shared.Instance.IsEditBooking)
                        {
                            // Sends the services for the existing booking item instead of creating
                            // a new booking.
                            var isSuccess = await ResourceDetailViewModel.UpdateServices(_resourceItem);
                            if (isSuccess)
                            {
                                viewModel.IsBusy = false;
                                Application.Current.MainPage = new BookingConfirmation(ResourceDetailViewModel, false);
                            }
                            else
                            {
                                viewModel.IsBusy = false;
                                await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_BookError, MessageConstants.Alert_Ok);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Also runs after a caught exception, so the page never stays busy.
            viewModel.IsBusy = false;
        }

        /// <summary>
        /// Books a desk at once, without the booking page. The detail view model is filled from the
        /// resource passed in and from the search criteria, and the booking goes through the
        /// parameterless SubmitBooking.
        /// </summary>
        public void DeskBooking(Models.Resource resourceDetail)
        {
            try
            {
                ResourceDetailViewModel = ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();
                // The resource stored on the detail view model comes from the page's view model,
                // while the times below come from resourceDetail. The callers pass the same object
                // for both.
                ResourceDetailViewModel.Resource = viewModel.Resource;
                TimeSpanToTimeStringConverter conv = new TimeSpanToTimeStringConverter();
                // Unlike SubmitBooking(string), the time range comes from the resource's own start
                // and end.
                ResourceDetailViewModel.BookingTime = conv.ConvertTimeSpanToDeviceTime(resourceDetail.StartTime) + "-" + conv.ConvertTimeSpanToDeviceTime(resourceDetail.EndTime);
                ResourceDetailViewModel.Resource.BookingDate = Shared.Instance.SearchCriteria.BookingDate;
                var autoAddonsCount = Shared.Instance.ResourceAutoAddonsList != null && Shared.Instance.ResourceAutoAddonsList.Count > 0 ? Shared.Instance.ResourceAutoAddonsList.Count : 0;
                // Uses the same count as in SubmitBooking(string): selected add-ons plus automatic
                // ones.
                ResourceDetailViewModel.AddonCount = Shared.Instance.Addons == null ? autoAddonsCount : Shared.Instance.Addons.Count() + autoAddonsCount;
                string settingValue = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, resourceDetail.PropertyId, "Mobile_TitleOption")?.ToString();
                // Option 2 means a configured default title is used, falling back to the display
                // name when that title is empty. Any other value, or no setting, uses the display
                // name. Text that is not a number throws into the catch below.
                if (!string.IsNullOrEmpty(settingValue) && Convert.ToInt32(settingValue) == 2)
                {
                    string defaultSettingValue = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, resourceDetail.PropertyId, "Mobile_DefaultTitle")?.ToString();
                    ResourceDetailViewModel.BookingTitle = (!string.IsNullOrEmpty(defaultSettingValue)) ? defaultSettingValue : ResourceDetailViewModel.DisplayName;
                }
                else
                {
                    ResourceDetailViewModel.BookingTitle = ResourceDetailViewModel.DisplayName;
                }
                // Not awaited, so DeskBooking returns before the booking completes, and failures
                // inside it are handled by that method's own catch.
                SubmitBooking();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Always calls BookResource, with no version or flag check, and sets busy state on the
        /// detail view model, not on the page's view model.
        /// </summary>
        private async void SubmitBooking()
        {
            ResourceDetailViewModel.IsBusy = true;
            try
            {
                var isSuccess = await ResourceDetailViewModel.BookResource();
                if (isSuccess)
                {
                    ResourceDetailViewModel.IsBusy = false;
                    Application.Current.MainPage = new BookingConfirmation(ResourceDetailViewModel, false);
                    // Returns after switching the main page. Busy was already cleared just above.
                    return;
                }
                else
                {
                    ResourceDetailViewModel.IsBusy = false;
                    await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_BookError, MessageConstants.Alert_Ok);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Reached after a failed booking or a caught exception, so busy is cleared in both
            // cases.
            ResourceDetailViewModel.IsBusy = false;
        }

        /// <summary>
        /// Changes viewModel.ResourceTypeLabel in place and returns it, so each call builds on the
        /// last result. For a room, the last character is dropped and "A - " is added, so "Spaces"
        /// becomes "SpaceA - ". Otherwise " - " is appended. An empty label for a room makes Remove
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        string GetPageTitle()
        {
            viewModel.ResourceTypeLabel = Shared.Instance.IsRoom ? viewModel.ResourceTypeLabel.Remove(viewModel.ResourceTypeLabel.Length - 1, 1) + "A - " : viewModel.ResourceTypeLabel + " - ";
            return viewModel.ResourceTypeLabel;
        }
    }
}
