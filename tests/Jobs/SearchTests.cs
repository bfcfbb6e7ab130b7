/*
 * Tests the room, desk and colleague searches against bookings set up on the server for tomorrow
 * and for now. It covers the free results, the filters, the hour and day shifts with their limits,
 * and booking a desk from the floor plan's web page. Search fills in the search form once its
 * values stop changing. Shows waits until the result names match exactly, and on timeout fails
 * with the last names seen. Shift taps an interval button by its label, and WebPage fetches the
 * web view's address over HTTP to read what the plan shows.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using ELBEREN.CustomRenderers;
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ELBEREN.Tests.Jobs
{
    [Collection("app")]
    public class SearchTests
    {
        /// <summary>
        /// The same seeded ids as in Seeded, plus a desk, kept as constants of this class.
        /// </summary>
        const string Raj = "7a000000-0000-4000-8000-000000000004";
        const string Thames = "d1000000-0000-4000-8000-000000000001", Severn = "d1000000-0000-4000-8000-000000000002", Desk101 = "d1000000-0000-4000-8000-000000000011";
        /// <summary>
        /// London midnight today; hours are added to it, and Book converts the result from London
        /// time to UTC.
        /// </summary>
        static DateTime Today => TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, BookingServerProcess.London).Date;

        [Fact]
        public void RoomDeskAndColleagueSearchesFindTheFreeResourcesAndTheColleaguesBooking()
        {
            using var server = new BookingServerProcess();
            var now = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, BookingServerProcess.London);
            server.Book(Raj, Thames, Today.AddDays(1).AddHours(10), Today.AddDays(1).AddHours(11));
            server.Book(Raj, Desk101, Today.AddDays(1).AddHours(8), Today.AddDays(1).AddHours(18));
            // Severn is booked from the start of the current London hour for three hours, so it is
            // busy now; for example, at 14:20 it is booked 14:00 to 17:00.
            server.Book(Raj, Severn, now.Date.AddHours(now.Hour), now.Date.AddHours(now.Hour + 3));
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");

            phone.Tap("frmBookRoom");
            // Tomorrow 10:00 to 11:00 Thames is booked by Seeded.Raj, so only the other two rooms
            // are listed.
            var rooms = Search(phone, Today.AddDays(1), 10, 11);
            Shows(rooms, "Boardroom", "Severn");
            Phone.Main(() => rooms.Navigation.PopAsync());
            // At 14:00 Thames is free too: only the area (Floor 2) and the layout (Theatre) leave the Boardroom.
            Shows(Search(phone, Today.AddDays(1), 14, 15, () =>
            {
                // Runs inside Search's choose callback, after the form has settled and before it
                // settles again.
                phone.Select("areaList", a => ((Area)a).Name == "Floor 2");
                phone.Select("layoutList", l => ((Models.Layout)l).NameByCulture == "Theatre");
            }), "Boardroom");

            Phone.Main(() => phone.Page.Navigation.PopToRootAsync());
            phone.Tap("frmBookDesk");
            // Only the date is given, so the form's own times are searched, narrowed to the
            // Finance neighbourhood.
            Shows(Search(phone, Today.AddDays(1), choose: () => phone.Select("NeighbourhoodList", n => ((Neighborhood)n).DisplayName == "Finance")), "Desk 1.02");

            Phone.Main(() => phone.Page.Navigation.PopToRootAsync());
            phone.Tap("frmFloorPlanColleague");
            phone.WaitFor<FloorPlan>();
            // Reads the page at the web view's address; Severn must be shown as booked by the
            // seeded colleague, with no tag in between.
            Assert.Matches(@"Severn[^<]*booked by Raj Patel", WebPage(phone.Find<HybridWebView>("hybridWebView")));
        }

        [Fact]
        public void FilterAndHourAndDayShiftsNarrowAndMoveTheRoomList()
        {
            using var server = new BookingServerProcess();
            // Thames is busy from 11:30 tomorrow; with its 15-minute breakdown it is still free for 10:00-11:00.
            server.Book(Raj, Thames, Today.AddDays(1).AddHours(11.5), Today.AddDays(1).AddHours(12.5));
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            phone.Tap("frmBookRoom");
            var rooms = Search(phone, Today.AddDays(1), 10, 11);
            // Thames is listed too because its booking starts at 11:30.
            Shows(rooms, "Boardroom", "Severn", "Thames");

            var table = phone.Find<TableView>("filterTableView");
            // Finds the Yes radio button inside the video conferencing section of the filter
            // table; Wait keeps polling until that section and button exist.
            var videoYes = Phone.Wait(() => Phone.Main(() => table.Root.FirstOrDefault(s => s.Title == "Video conferencing")?.SelectMany(Phone.Descendants)
                .OfType<Controls.RadioButton>().FirstOrDefault(r => r.Text == GeneralConstants.YES)), "the video conferencing filter");
            phone.Tap("filter");
            Assert.True(Phone.Main(() => phone.Find<StackLayout>("filterPanel").IsVisible));
            phone.Tap(videoYes);
            phone.Tap("applyFilter");
            // Requiring video conferencing drops Severn.
            Shows(rooms, "Boardroom", "Thames");

            // Plus one hour moves the search to 11:00 to 12:00, which overlaps Thames's 11:30
            // booking, so only the Boardroom stays; the start label must show 11:00 in the view
            // model's format.
            Shift(phone, rooms.ViewModel.AddHourLabel);
            Shows(rooms, "Boardroom");
            Assert.Equal(rooms.ViewModel.GetTime(Today.AddDays(1), TimeSpan.FromHours(11)), Phone.Main(() => phone.Find<Label>("StartTimeUpdated").Text));
            // Plus one day moves to the day after tomorrow at the same hours, when Thames has no
            // booking.
            Shift(phone, rooms.ViewModel.AddDayLabel);
            Shows(rooms, "Boardroom", "Thames");
            Assert.Equal(rooms.ViewModel.GetLongFormatDate(Today.AddDays(2)), Phone.Main(() => phone.Find<Label>("BookingDateLongFormat").Text));
        }

        [Fact]
        public void DayShiftsStopBeforeTodayAndDesksBeyondTheFutureLimitCannotBeBooked()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            phone.Tap("frmBookDesk");
            // Desk searches set only the date, starting tomorrow.
            var desks = Search(phone, Today.AddDays(1));
            Shows(desks, "Desk 1.01", "Desk 1.02", "Desk 2.01");
            string Date() => Phone.Main(() => phone.Find<Label>("BookingDateLongFormat").Text);
            // Today's full day (08:00-18:00) can be chosen until it has ended.
            var dayLeft = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, BookingServerProcess.London).TimeOfDay <= TimeSpan.FromHours(18);
            // If today still has time before 18:00, the first minus-one-day step reaches today and
            // a second step is refused; otherwise the first step is refused. Either way the alert
            // appears, and the date stays on the earliest bookable day.
            Shift(phone, desks.ViewModel.RemoveDayLabel);
            if (dayLeft)
            {
                Phone.Wait(() => Date() == desks.ViewModel.GetLongFormatDate(Today), "today's date");
                Shift(phone, desks.ViewModel.RemoveDayLabel);
            }
            phone.WaitForAlert(MessageConstants.Available_InValidDateTime);
            Assert.Equal(desks.ViewModel.GetLongFormatDate(dayLeft ? Today : Today.AddDays(1)), Date());

            // Desks may be booked less than 14 days ahead: the day after the last one is shown, but not booked.
            Phone.Main(() => desks.Navigation.PopAsync());
            // Day 13 is the last bookable day; moving forward one day to day 14 still lists the
            // desks.
            desks = Search(phone, Today.AddDays(13));
            Shows(desks, "Desk 1.01", "Desk 1.02", "Desk 2.01");
            Shift(phone, desks.ViewModel.AddDayLabel);
            Shows(desks, "Desk 1.01", "Desk 1.02", "Desk 2.01");
            Assert.Equal(desks.ViewModel.GetLongFormatDate(Today.AddDays(14)), Date());
            // The row showing Desk 1.01 must hold exactly one Button, or Single throws; tapping it
            // must raise the limit alert with 14 and leave the results page shown.
            var desk = phone.Row((Resource r) => r.ResourceName == "Desk 1.01");
            phone.Tap(Phone.Main(() => Phone.Descendants(desk).OfType<Button>().Single()));
            phone.WaitForAlert(string.Format(MessageConstants.Available_FutureBooking_Limit, 14));
            Assert.IsType<AvailableResource>(phone.Page);
        }

        [Fact]
        public void TheFloorPlansBookButtonBooksTheDesk()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            phone.Tap("frmFloorPlan");
            phone.WaitFor<FloorPlan>();
            var web = phone.Find<HybridWebView>("hybridWebView");
            // The plan for tomorrow 10:00-11:00, as the user turns the web page to it.
            var plan = $"&BookedDate={Today.AddDays(1):yyyy-MM-dd}&from=10:00&to=11:00";
            // Captures the data-fp value of the button that follows Desk 1.02's list entry; it is
            // HTML-encoded in the page and decoded before it is passed to the bridge.
            var desk = Regex.Match(WebPage(web, plan), @"<li>Desk 1\.02[^<]*<button data-fp=""([^""]*)""");
            Assert.True(desk.Success, "the floor plan offers Desk 1.02");
            // The page's Book button calls invokeCSharpAction, which hands the desk to the web view's jsBridge.
            var view = Phone.Main(() => ((WebViewRenderer)Platform.GetRenderer(web)).Control);
            view.CallFromScript("jsBridge", "invokeAction", WebUtility.HtmlDecode(desk.Groups[1].Value));

            // The bridge call opens the resource details. Continuing and confirming with a title
            // books the desk, and the plan fetched again with the same query must show it booked
            // by the signed-in user.
            phone.WaitFor<ResourceDetails>();
            phone.Tap("btnContinue");
            phone.WaitFor<ResourceBooking>();
            phone.Type("Title", "Quiet desk");
            phone.Tap("confirmBooking");
            phone.WaitFor<BookingConfirmation>();
            Assert.Matches(@"Desk 1\.02[^<]*booked by Jane Doe", WebPage(web, plan));
        }

        /// <summary>Taps the ±hour/day button with that text.</summary>
        static void Shift(Phone phone, string label)
        {
            // Single requires exactly one Button in intervalStack with that text, for example the
            // view model's AddHourLabel.
            phone.Tap(Phone.Main(() => phone.Find<StackLayout>("intervalStack").Children.OfType<Button>().Single(b => b.Text == label)));
        }

        /// <summary>
        /// Waits for the search form to fill itself in (through several server calls, so until it stops
        /// changing, as a person waits), makes the choices, sets the date (and the times) and finds.
        /// </summary>
        static AvailableResource Search(Phone phone, DateTime date, int? from = null, int? to = null, Action choose = null)
        {
            var search = phone.WaitFor<SearchResource>();
            // Gives null until the settings are loaded, the view model is idle and a resource type
            // is selected. After that it gives the five pickers' selected indexes followed by
            // start, end and attendees.
            string Form() => Phone.Main(() => search.ViewModel.IsSettingsLoaded && !search.ViewModel.IsBusy && phone.Find<Picker>("resourceTypeList").SelectedIndex >= 0
                ? string.Join(" ", new[] { "propertyList", "resourceTypeList", "areaList", "NeighbourhoodList", "layoutList" }.Select(n => phone.Find<Picker>(n).SelectedIndex))
                    + $" {search.ViewModel.StartTime} {search.ViewModel.EndTime} {search.ViewModel.Attendees}" : null);
            void Settle()
            {
                // Polls every 700 ms and returns only when a reading is not null and equals the
                // one before it, so at least two equal readings are needed.
                for (string last = null, form; (form = Form()) == null || form != last; last = form)
                    System.Threading.Thread.Sleep(700);
            }
            Settle();
            if (choose != null)
            {
                choose();
                // Settles again after the choices, so the date and times are set on a form that
                // has stopped changing.
                Settle();
            }
            Phone.Main(() =>
            {
                // Date and times are set in one main-thread call. to is read only when from is
                // given, so a caller giving from must give to as well, or to.Value throws.
                phone.Find<DatePicker>("startDate").Date = date;
                if (from != null)
                {
                    phone.Find<TimePicker>("startTime").Time = TimeSpan.FromHours(from.Value);
                    phone.Find<TimePicker>("endTime").Time = TimeSpan.FromHours(to.Value);
                }
            });
            phone.Tap("Search");
            return phone.WaitFor<AvailableResource>();
        }

        /// <summary>The names the results list shows, in order, once they are these.</summary>
        static void Shows(AvailableResource page, params string[] names)
        {
            // shown keeps the last reading, so a timeout fails through Assert.Equal with the
            // expected and the actual names.
            string expected = string.Join(", ", names), shown = null;
            try
            {
                // A busy view model reads as null, which never matches; no result list reads as an
                // empty string. The wait lasts 15 seconds instead of the default 30.
                Phone.Wait(() => (shown = Phone.Main(() => page.ViewModel.IsBusy ? null
                    : string.Join(", ", page.ViewModel.AvailableResourcesTemp?.Select(r => r.ResourceName) ?? new string[0]))) == expected, "the list", 15);
            }
            catch (TimeoutException)
            {
                Assert.Equal(expected, shown);
            }
        }

        /// <summary>The page the web view shows: its address, as the web view loads it.</summary>
        static string WebPage(HybridWebView view, string query = "")
        {
            using var client = new HttpClient();
            // Fetches the web view's Uri plus the query with its own HttpClient, outside the app,
            // so the HTML is the server's answer to that address.
            return client.GetStringAsync(Phone.Main(() => view.Uri) + query).Result;
        }

    }
}
