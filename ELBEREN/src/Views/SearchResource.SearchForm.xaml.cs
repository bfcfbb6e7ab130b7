/*
 * Handles the resource search form: it checks that the server is reachable, validates the
 * location, resource type, layout, date, time range and attendee count, then writes the choices
 * into the shared SearchCriteria and opens the results page. A side panel looks up colleagues;
 * picking one can switch the area to the colleague's booked area and marks the criteria as a
 * colleague search. Time options fill the start and end times from per-property settings. Focus
 * handlers colour each field's frame, and server checks repeat through a retry prompt until the
 * server answers or the user cancels.
 */
using ELBEREN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Crashes;
using System.Net.Http;
using ELBEREN.Models;
using ELBEREN.Contracts;
using ELBEREN.ViewModels;
using Plugin.Connectivity;
using TimeZoneConverter;
using Version = System.Version;

namespace ELBEREN.Views
{
    public partial class SearchResource : ContentPage
    {
        /// <summary>
        /// Runs only when CheckServerStatus reports the server reachable. Steps run in this order:
        /// reference date, field validation, calendar conflict prompt, validation messages,
        /// SearchCriteria, settings, weekend and holiday checks, time zone update, then navigation.
        /// A failed check shows an alert and returns without navigating. Any exception is reported
        /// to App Center.
        /// </summary>
        private async void Search_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await CheckServerStatus())
                {
                    // Today for the past-date check stays UTC when no web app version is known;
                    // otherwise it is the device service's local time in a time zone chosen by
                    // version.
                    var referenceDate = DateTime.UtcNow;
                    if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                    {
                        // System.Version compares each component as a number, so 10.0 counts as
                        // newer than 9.5, unlike a string comparison. From the version constant
                        // on, the selected property's zone is used; below it, the user's own zone
                        // is used.
                        Version appVersion = new Version(Shared.Instance.WebAppVersion);
                        Version version = new Version(GeneralConstants.AppVersion_V9100);
                        if (appVersion >= version)
                        {
                            referenceDate = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.SelectedPropertyTimeZone?.DisplayName).Item1;
                        }
                        else
                        {
                            referenceDate = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                        }
                    }
                    var validationMessages = new List<string>
                    {

                    };

                    if (propertyList.SelectedIndex < 0)
                    {
                        validationMessages.Add(MessageConstants.Search_SelectLocation);
                    }

                    if (resourceTypeList.SelectedIndex < 0)
                    {
                        validationMessages.Add(MessageConstants.Search_SelectResopurceType);
                    }

                    // A layout is required only when the view model has layouts to offer and the
                    // search is not for a desk.
                    if (ViewModel.LayoutList != null && ViewModel.LayoutList.Count > 0 && layoutList.SelectedIndex < 0 && !Shared.Instance.IsDesk)
                    {
                        validationMessages.Add(MessageConstants.Search_SelectLayout);
                    }

                    // Compares dates only, so any time today passes; an earlier day is rejected.
                    if (startDate.Date < referenceDate.Date)
                    {
                        validationMessages.Add(MessageConstants.Search_InValidDate);
                    }

                    if ((IsDeskTimeSetup || IsRoomTimeSetup))
                    {
                        // Applies only to today. Example: at 14:30 local time with an end time of
                        // 14:00, the slot has already passed and the message is added.
                        if (startDate.Date == referenceDate.Date && referenceDate.TimeOfDay > endTime.Time)
                        {
                            validationMessages.Add(MessageConstants.Available_InValidDateTime);
                        }
                    }

                    // The slot must last at least five minutes. For example, 10:00 to 10:03 gives
                    // 3 minutes. An end before the start gives a negative span, so this message is
                    // added as well as the range message below.
                    if ((endTime.Time - startTime.Time).TotalMinutes < 5)
                    {
                        validationMessages.Add(MessageConstants.MinimumBookingTimeText);
                    }

                    if (startTime.Time >= endTime.Time)
                    {
                        validationMessages.Add(MessageConstants.Search_InValidTimeRange);
                    }

                    var minMaxDifference = endTime.Time - startTime.Time;
                    // A maximum of 0 means no upper limit. Example: with minimum 30 and maximum 0,
                    // a 15 minute slot fails and 600 minutes passes; with maximum 240, 300 minutes
                    // fails.
                    if ((minMaxDifference.TotalMinutes < Shared.Instance.BookingTypeDurationMin || (Shared.Instance.BookingTypeDurationMax != 0 && minMaxDifference.TotalMinutes > Shared.Instance.BookingTypeDurationMax)))
                    {
                        validationMessages.Add(String.Format(MessageConstants.BookingTypeDuration, Shared.Instance.BookingTypeDurationMin, Shared.Instance.BookingTypeDurationMax));
                    }

                    var capacity = 0;
                    // Rejects text that is not an integer, zero, or more than MaxCapacity;
                    // capacity keeps the parsed value for the criteria.
                    if (!int.TryParse(attendies.Text, out capacity) || capacity == 0 || capacity > MaxCapacity)
                    {
                        validationMessages.Add(MessageConstants.Search_InValidCapacity);
                    }

                    // Event Exists
                    var calendarEvents = DependencyService.Get<ICalenderEvents>();
                    // Asks the device calendar about the chosen slot, passing a start one minute
                    // later than chosen. Example: 09:00 to 10:00 is passed as 09:01 to 10:00. This
                    // prompt comes before any validation messages, and choosing cancel returns
                    // without showing them.
                    if (await calendarEvents.EventExists(startDate.Date.Add(startTime.Time).AddMinutes(1), startDate.Date.Add(endTime.Time)))
                    {
                        var shouldContinue = await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.EventConflicts,
                            MessageConstants.Alert_Ok, MessageConstants.Alert_Cancel);
                        if (!shouldContinue)
                        {
                            return;
                        }
                    }

                    if (validationMessages.Count > 0)
                    {
                        var index = 1;
                        // With several messages, each gets a running number and a line break, such
                        // as "1. first" and "2. second" on separate lines; the lambda increments
                        // index once per message. A single message is shown unnumbered.
                        var message = validationMessages.Count > 1
                          ? validationMessages.Aggregate("", (m1, m2) => m1 + string.Format("{0}. {1}{2}", index++, m2, Environment.NewLine))
                          : validationMessages.FirstOrDefault();
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, message, MessageConstants.Alert_Ok);
                        return;
                    }

                    var property = propertyList.SelectedItem as Property;
                    var resourceType = resourceTypeList.SelectedItem as ResourceType;
                    var area = areaList.SelectedItem as Models.Area;
                    var neighborHood = NeighbourhoodList.SelectedItem as Neighborhood;
                    // The shared SearchCriteria object is created once, then overwritten field by
                    // field on each search.
                    if (Shared.Instance.SearchCriteria == null)
                    {
                        Shared.Instance.SearchCriteria = new SearchCriteria();
                    }

                    Shared.Instance.SearchCriteria.PropertyId = property.PropertyId;
                    Shared.Instance.SearchCriteria.PropertyName = property.Name;
                    Shared.Instance.SearchCriteria.ResourceTypeId = resourceType.ResourceTypeId;
                    // Index 0 of the area and neighbourhood pickers stores null as "no filter",
                    // while any layout selection, including index 0, is stored.
                    Shared.Instance.SearchCriteria.AreaId = areaList.SelectedIndex > 0 ? area.AreaId : null;
                    Shared.Instance.SearchCriteria.AreaName = areaList.SelectedIndex > 0 ? area.Name : null;
                    Shared.Instance.SearchCriteria.NeighbourhoodId = NeighbourhoodList.SelectedIndex > 0 ? neighborHood.NeighbourhoodId.ToString() : null;
                    Shared.Instance.SearchCriteria.LayoutId = layoutList.SelectedIndex != -1 ? (layoutList.SelectedItem as Models.Layout).ResourceTypeAttributeId : null;
                    Shared.Instance.SearchCriteria.BookingLayoutId = layoutList.SelectedIndex != -1 ? (layoutList.SelectedItem as Models.Layout).AttributeExtraValue : null;
                    Shared.Instance.SearchCriteria.BookingDate = startDate.Date;
                    Shared.Instance.SearchCriteria.StartTime = startTime.Time;
                    Shared.Instance.SearchCriteria.EndTime = endTime.Time;
                    Shared.Instance.SearchCriteria.StartTimeUpdated = ViewModel.GetTime(startDate.Date, startTime.Time);
                    Shared.Instance.SearchCriteria.EndTimeUpdated = ViewModel.GetTime(startDate.Date, endTime.Time);
                    Shared.Instance.SearchCriteria.Capacity = capacity;
                    Shared.Instance.SearchCriteria.IsAddOn = false;
                    Shared.Instance.SearchCriteria.DynamicFilters = null;
                    // Any-time booking is set for rooms, for desks, or whenever the full/half-day
                    // panel is hidden.
                    Shared.Instance.SearchCriteria.IsAnyTimeBooking = Shared.Instance.IsRoom || Shared.Instance.IsDesk || !fullHalfDayPanel.IsVisible;
                    Shared.Instance.SearchCriteria.DynamicFilters = null;
                    Shared.Instance.MaxParticipantCount = ViewModel.Attendees.ToString();


                    // The criteria are already stored at this point, so returning here leaves them
                    // filled in.
                    if (!ViewModel.IsSettingsLoaded)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Search_LoadingSettings, MessageConstants.Alert_Ok);
                        return;
                    }

                    if (Shared.Instance.BRESetting.RestrictBookingOnWeekEndsHoliday && Shared.Instance.BRESetting.WeekEnds != null)
                    {
                        // Applies only while the weekend restriction is on: a booking date on a
                        // configured weekend day stops the search.
                        if (Shared.Instance.BRESetting.WeekEnds.Any(w => w == Shared.Instance.SearchCriteria.BookingDate.DayOfWeek))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Search_LocationWeekend, MessageConstants.Alert_Ok);
                            return;
                        }
                    }

                    if (Shared.Instance.HolidayList != null)
                    {
                        // Only active holidays count, and both ends are inclusive: a holiday from
                        // the 24th to the 26th blocks each of those three days.
                        if (Shared.Instance.HolidayList.Any(h => h.IsActive && Shared.Instance.SearchCriteria.BookingDate >= h.FromDate && Shared.Instance.SearchCriteria.BookingDate <= h.ToDate))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Search_LocationHoliday, MessageConstants.Alert_Ok);
                            return;
                        }
                    }
                    // Hour extension is on exactly when the full/half-day panel is hidden.
                    if (fullHalfDayPanel.IsVisible) { Shared.Instance.IsHourextend = false; } else { Shared.Instance.IsHourextend = true; }

                    if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                    {
                        Version appVersion = new Version(Shared.Instance.WebAppVersion);
                        Version version = new Version(GeneralConstants.AppVersion_V9100);
                        if (appVersion >= version)
                        {
                            // The territory "001" picks the default IANA zone for the property's
                            // Windows zone id. The result replaces the shared property time zone,
                            // which the reference date at the top of this method reads on the next
                            // search.
                            var iana = TZConvert.WindowsToIana(ViewModel.SelectedPropertyTimeZone, "001");
                            TimeZoneInfo GMTTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(iana);
                            Shared.Instance.SelectedPropertyTimeZone = GMTTimeZoneInfo;
                        }
                    }

                    await Navigation.PushAsync(new AvailableResource());
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// These tap handlers move focus to the matching field; the area, neighbourhood and layout
        /// pickers take focus only while enabled, which EnableFrame and DisableFrame set.
        /// </summary>
        void DateIcon_Tapped(object sender, EventArgs e)
        {
            startDate.Focus();
        }
        void ResourceType_Tapped(object sender, EventArgs e)
        {
            resourceTypeList.Focus();
        }
        void Location_Tapped(object sender, EventArgs e)
        {
            propertyList.Focus();
        }
        void Region_Tapped(object sender, EventArgs e)
        {
            regionList.Focus();
        }
        void Area_Tapped(object sender, EventArgs e)
        {
            if (areaList.IsEnabled) { areaList.Focus(); }
        }
        void NeighbourHood_Tapped(object sender, EventArgs e)
        {
            if (NeighbourhoodList.IsEnabled) { NeighbourhoodList.Focus(); }
        }
        void LayOut_Tapped(object sender, EventArgs e)
        {
            if (layoutList.IsEnabled) { layoutList.Focus(); }
        }
        /// <summary>
        /// Swaps the form for the colleague panel and hides the navigation back button. When a
        /// colleague name is already shown, the label switches to the remove text, so
        /// OnCancelColleagueSearch will clear that colleague.
        /// </summary>
        void Search_Tapped(object sender, EventArgs e)
        {
            colleaguePanelDialog.IsVisible = true;
            searchForm.IsVisible = false;
            NavigationPage.SetHasBackButton(this, false);
            searchColleague.Focus();
            if (!string.IsNullOrWhiteSpace(txtSearchColleague.Text))
            {
                lblCancelColleagueSearch.Text = GeneralConstants.RemoveText;
            }
        }

        /// <summary>
        /// After the first search, each change waits 500 ms before reading the text, so a waiting
        /// call sees later keystrokes. A search needs 3 or more characters that were not set by a
        /// list pick, differ from the selected name and differ from the last searched text.
        /// Example: typing "ann" searches once, a later change back to "ann" does not, and "an"
        /// clears the list.
        /// </summary>
        private async void searchColleague_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(lastSearchedText))
                {
                    await Task.Delay(500);
                }
                var keyword = searchColleague.Text;
                if (keyword != null && keyword.Length >= 3 && IsItemSeletedFromList == false
                   && keyword != SelecteduserName
                   && lastSearchedText != keyword)
                {
                    lastSearchedText = keyword;
                    SelecteduserName = "";
                    var cellTemplate = new DataTemplate(typeof(TextCell));
                    cellTemplate.SetBinding(TextCell.TextProperty, "DisplayName");
                    ColleagueList.ItemTemplate = cellTemplate;
                    // userLists keeps the raw results, which ColleagueList_ItemSelected searches
                    // by AppUserId.
                    userLists = await ViewModel.SearchAppUser(keyword);
                    if (userLists != null && userLists.Count > 0)
                    {
                        ColleagueList.ItemsSource = userLists.ToList();
                    }
                    else
                    {
                        ColleagueList.ItemsSource = null;
                    }
                }
                else
                {
                    ColleagueList.ItemsSource = null;
                }
                // Clearing the box fully also turns off the colleague search in the shared
                // criteria.
                if (keyword != null && keyword.Length == 0)
                {
                    Shared.Instance.SearchCriteria.IsColleagueSearch = false;
                    IsItemSeletedFromList = false;
                }
                // The reset after every change means the flag suppresses only the change that the
                // list pick itself caused.
                IsItemSeletedFromList = false;
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Fetches the picked user's bookings. When the first booking has an area other than the
        /// empty Guid, the user is told, the area picker moves to that area, and the criteria are
        /// marked as a colleague search with the colleague's name. In every other case the
        /// colleague search flag is turned off.
        /// </summary>
        private async void ColleagueList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var selectedItem = ((SearchUser)e.SelectedItem);
                var selecteduser = userLists.Where(w => w.AppUserId == selectedItem.AppUserId).FirstOrDefault();
                List<ColleagueSearch> result = await ViewModel.ColleagueBookingItemSearch(selecteduser.AppUserId);
                if (result != null && result.Count > 0)
                {
                    if (result.FirstOrDefault() != null && result.FirstOrDefault().AreaId != null)
                    {
                        // AreaId is a string, so it is compared with the text form of Guid.Empty.
                        if (result.FirstOrDefault().AreaId != Guid.Empty.ToString())
                        {
                            await DisplayAlert("", MessageConstants.Search_ResourceAreaModifiedAlert, MessageConstants.Alert_Ok);
                            areaList.SelectedItem = ViewModel.AreaList.Where(w => w.AreaId == result.FirstOrDefault().AreaId).FirstOrDefault();
                            Shared.Instance.SearchCriteria.IsColleagueSearch = true;
                            Shared.Instance.SearchCriteria.ColleagueName = selecteduser.DisplayName;
                        }
                        else
                        {
                            Shared.Instance.SearchCriteria.IsColleagueSearch = false;
                        }
                    }
                    else
                    {
                        Shared.Instance.SearchCriteria.IsColleagueSearch = false;
                    }
                }
                else
                {
                    Shared.Instance.SearchCriteria.IsColleagueSearch = false;
                }
                // SelecteduserName gets the same text, which the TextChanged handler compares
                // against, so setting the text does not search for the chosen name.
                txtSearchColleague.Text = selecteduser.DisplayName;
                searchColleague.Text = selecteduser.DisplayName;
                IsItemSeletedFromList = true;
                SelecteduserName = searchColleague.Text;
                // The label returns to the cancel text before closing, so OnCancelColleagueSearch
                // keeps the colleague just chosen.
                lblCancelColleagueSearch.Text = MessageConstants.Alert_Cancel;
                OnCancelColleagueSearch();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Full day spans the first-half start to the second-half end; each half uses its own pair.
        /// Values are read as "hours:minutes:seconds", so "13:30:00" becomes 13 hours 30 minutes.
        /// When either value of a pair is empty, the times stay unchanged; an unknown option id
        /// changes nothing.
        /// </summary>
        private void rdTimeOptions_CheckedStatusChanged(object sender, EventArgs e)
        {
            try
            {
                string selectedOption = rdTimeOptions.SelectedId;
                switch (selectedOption)
                {
                    case SearchViewModel.FullDayKey:
                        var fulldayStartTime = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_dtFirstHalfStartTime");
                        var FulldayEndTime = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_dtSeondHalfEndTime");
                        if (!string.IsNullOrEmpty(fulldayStartTime) && !string.IsNullOrEmpty(FulldayEndTime))
                        {
                            string[] strstartTime = fulldayStartTime.Split(':');
                            ViewModel.StartTime = new TimeSpan((int)Convert.ToInt16(strstartTime[0]), (int)Convert.ToInt16(strstartTime[1]), (int)Convert.ToInt16(strstartTime[2]));
                            string[] strEndTime = FulldayEndTime.Split(':');
                            ViewModel.EndTime = new TimeSpan((int)Convert.ToInt16(strEndTime[0]), (int)Convert.ToInt16(strEndTime[1]), (int)Convert.ToInt16(strEndTime[2]));
                        }
                        break;

                    case SearchViewModel.FirstHalfKey:
                        var firstHalfStartTime = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_dtFirstHalfStartTime");
                        var firstHalfEndTime = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_dtFirstHalfEndTime");
                        if (!string.IsNullOrEmpty(firstHalfStartTime) && !string.IsNullOrEmpty(firstHalfEndTime))
                        {
                            string[] strstartTime = firstHalfStartTime.Split(':');
                            ViewModel.StartTime = new TimeSpan((int)Convert.ToInt16(strstartTime[0]), (int)Convert.ToInt16(strstartTime[1]), (int)Convert.ToInt16(strstartTime[2]));
                            string[] strEndTime = firstHalfEndTime.Split(':');
                            ViewModel.EndTime = new TimeSpan((int)Convert.ToInt16(strEndTime[0]), (int)Convert.ToInt16(strEndTime[1]), (int)Convert.ToInt16(strEndTime[2]));
                        }
                        break;

                    case SearchViewModel.SecondHalfKey:
                        var secondHalfStartTime = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_dtSeondHalfStartTime");
                        var secondHalfEndTime = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_dtSeondHalfEndTime");
                        if (!string.IsNullOrEmpty(secondHalfStartTime) && !string.IsNullOrEmpty(secondHalfEndTime))
                        {
                            string[] strstartTime = secondHalfStartTime.Split(':');
                            ViewModel.StartTime = new TimeSpan((int)Convert.ToInt16(strstartTime[0]), (int)Convert.ToInt16(strstartTime[1]), (int)Convert.ToInt16(strstartTime[2]));
                            string[] strEndTime = secondHalfEndTime.Split(':');
                            ViewModel.EndTime = new TimeSpan((int)Convert.ToInt16(strEndTime[0]), (int)Convert.ToInt16(strEndTime[1]), (int)Convert.ToInt16(strEndTime[2]));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Returning true consumes the back press, so while the colleague panel is open, back
        /// closes the panel instead of leaving the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (colleaguePanelDialog.IsVisible)
            {
                OnCancelColleagueSearch();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Focus moves to dummyBox first so the search entry loses it. When the label shows the
        /// remove text, closing also clears both text fields and the colleague fields of the shared
        /// criteria, then puts the label back to cancel.
        /// </summary>
        void OnCancelColleagueSearch()
        {
            dummyBox.Focus();
            searchColleague.Unfocus();
            colleaguePanelDialog.IsVisible = false;
            searchForm.IsVisible = true;
            NavigationPage.SetHasBackButton(this, true);
            if (lblCancelColleagueSearch.Text == GeneralConstants.RemoveText)
            {
                txtSearchColleague.Text = "";
                searchColleague.Text = "";
                Shared.Instance.SearchCriteria.IsColleagueSearch = false;
                Shared.Instance.SearchCriteria.ColleagueName = "";
                lblCancelColleagueSearch.Text = MessageConstants.Alert_Cancel;
            }
        }

        /// <summary>
        /// The frame and its picker are switched together; the light grey background marks the
        /// field as unavailable.
        /// </summary>
        void EnableFrame(Frame frame, Picker picker)
        {
            frame.IsEnabled = true;
            frame.BackgroundColor = Xamarin.Forms.Color.White;
            picker.IsEnabled = true;
        }

        void DisableFrame(Frame frame, Picker picker)
        {
            frame.IsEnabled = false;
            frame.BackgroundColor = Xamarin.Forms.Color.LightGray;
            picker.IsEnabled = false;
        }

        // While a field of the form has the focus, its frame takes the primary colour as border.
        void regionListFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, true);
        void regionListUnFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, false);
        void propertyListFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, true);
        void propertyListUnFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, false);
        void resourceTypeListFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, true);
        void resourceTypeListUnFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, false);
        void areaListFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, true);
        void areaListUnFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, false);
        void NeighbourhoodListFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, true);
        void NeighbourhoodListUnFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, false);
        void layoutListFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, true);
        void layoutListUnFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, false);
        void startDateFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, true);
        void startDateUnFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, false);
        void startTimeFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, true);
        void startTimeUnFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, false);
        void endTimeFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, true);
        void endTimeUnFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, false);
        void AttendiesFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, true);
        void AttendiesUnFocused(object sender, FocusEventArgs e) => MarkFieldFrame(sender, false);

        /// <summary>
        /// Walks up to the nearest Frame ancestor; with none, nothing changes. The border is set as
        /// a dynamic resource, so it follows the current value of "Main_Primary" or "Border_Active"
        /// rather than a fixed colour.
        /// </summary>
        void MarkFieldFrame(object sender, bool focused)
        {
            var parent = (sender as Element)?.Parent;
            while (parent != null && !(parent is Frame))
            {
                parent = parent.Parent;
            }
            (parent as Frame)?.SetDynamicResource(Frame.BorderColorProperty, focused ? "Main_Primary" : "Border_Active");
        }

        /// <summary>
        /// The listed cultures stack the options vertically. From the version constant on, each
        /// option appears only when its setting reads "true" in any letter case, and the default
        /// comes from a setting or falls back to full day. Below that version, the view model's
        /// existing options are used with full day as default.
        /// </summary>
        void SetupTimeOptions()
        {
            var language = Shared.Instance.User.LanguagePreference.ToLower();
            if (language == "fr-fr" || language == "fr-ca" || language == "pl-pl" || language == "es-es" || language == "de-at" || language == "de-ch" || language == "de-de" || language == "it-it" || language == "it-ch")
            {
                rdTimeOptions.Orientation = Xamarin.Forms.StackOrientation.Vertical;
            }

            Version appVersion = new Version(Shared.Instance.WebAppVersion);
            Version version = new Version(GeneralConstants.AppVersion_V8400);
            if (appVersion >= version)
            {
                var isVisibleFullDay = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_AllDayVisibleOnSearch");
                var isVisibleAM = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_AMVisibleOnSearch");
                var isVisiblePM = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_PMVisibleOnSearch");
                var defaultOptionSelected = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, ViewModel.SelectedPropertyId, "Mobile_ChkSetDefault");

                rdTimeOptions.DefaultCheckedKey = !string.IsNullOrWhiteSpace(defaultOptionSelected) ? defaultOptionSelected : SearchViewModel.FullDayKey;
                ViewModel.TimeOptions = new List<KeyValuePair<string, string>>();
                if (!string.IsNullOrWhiteSpace(isVisibleFullDay) && isVisibleFullDay.ToLower().Equals("true"))
                { ViewModel.TimeOptions.Add(new KeyValuePair<string, string>(SearchViewModel.FullDayKey, GeneralConstants.FULL_DAY)); }
                if (!string.IsNullOrWhiteSpace(isVisibleAM) && isVisibleAM.ToLower().Equals("true"))
                { ViewModel.TimeOptions.Add(new KeyValuePair<string, string>(SearchViewModel.FirstHalfKey, GeneralConstants.FIRST_HALF)); }
                if (!string.IsNullOrWhiteSpace(isVisiblePM) && isVisiblePM.ToLower().Equals("true"))
                { ViewModel.TimeOptions.Add(new KeyValuePair<string, string>(SearchViewModel.SecondHalfKey, GeneralConstants.SECOND_HALF)); }

                rdTimeOptions.ItemSource = ViewModel.TimeOptions;
                // Applies the default option's times at once; the handler ignores its null
                // arguments.
                rdTimeOptions_CheckedStatusChanged(null, null);
            }
            else
            {
                rdTimeOptions.DefaultCheckedKey = SearchViewModel.FullDayKey;
                rdTimeOptions.ItemSource = ViewModel.TimeOptions;
                rdTimeOptions_CheckedStatusChanged(null, null);
            }
        }

        /// <summary>
        /// Retry calls CheckServerStatus again, which comes back here on another failure, so the
        /// prompt repeats until the server answers or the user cancels. Cancel clears the busy flag
        /// and returns false.
        /// </summary>
        public async Task<bool> DisplayRetryAlert()
        {
            var shouldRetry = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLConnectionFailed, MessageConstants.Alert_Retry, MessageConstants.Alert_Cancel);
            if (shouldRetry)
            {
                return await CheckServerStatus();
            }
            ViewModel.IsBusy = false;
            return false;
        }

        /// <summary>
        /// Returns true at once when the server answers; otherwise it returns the result of
        /// DisplayRetryAlert. An exception is reported to App Center and gives false. The finally
        /// block clears the busy flag on every path, including after nested retries.
        /// </summary>
        public async Task<bool> CheckServerStatus()
        {
            try
            {
                ViewModel.IsBusy = true;
                var isReachable = await ViewModel.CheckServerStatus(string.Empty);
                if (isReachable)
                {
                    return isReachable;
                }
                else
                {
                    return await DisplayRetryAlert();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                ViewModel.IsBusy = false;
            }

            return false;
        }
    }
}
