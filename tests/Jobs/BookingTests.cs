/*
 * Drives the app's booking screens end to end against a booking server process, then checks what
 * the server stored by calling its API. Each test starts its own BookingServerProcess, starts a
 * Phone against its Url and logs in. It then moves page by page, tapping views and waiting for
 * each expected page type, and at the end reads the user's bookings back through MyBookings or
 * other server calls. The Booking class holds the shared steps as extension methods: Search,
 * OpenRoom and BookRoom lead from the options page to the booking form, Confirm fills the
 * chargeback fields through PickChargeback before it confirms, and Row, Text, Entry and Shown
 * locate views on the page shown. Two tests dispose the server partway through to check how the
 * app reacts when its calls fail.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using ELBEREN.Views;
using Xamarin.Forms;
using Xunit;

namespace ELBEREN.Tests.Jobs
{
    /// <summary>
    /// The "app" xUnit collection also holds ProfileTests, so these tests never run in parallel
    /// with those.
    /// </summary>
    [Collection("app")]
    public class BookingTests
    {
        /// <summary>
        /// Sent as OwnerId when a test seeds a booking and as UserId to MyBookings, so the bookings
        /// made after logging in are expected under this id.
        /// </summary>
        const string Jane = "7a000000-0000-4000-8000-000000000002";
        /// <summary>
        /// Resource ids that are put straight into BookingItems when a test seeds a booking through
        /// the API instead of through the screens.
        /// </summary>
        const string Thames = "d1000000-0000-4000-8000-000000000001";
        const string Severn = "d1000000-0000-4000-8000-000000000002";
        const string Desk = "d1000000-0000-4000-8000-000000000011";

        [Fact]
        public void BookARoomWithTitleNotesAndChargeback()
        {
            // Each test gets a new server, so Single() on the user's bookings later finds only
            // what this test made.
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            phone.OpenRoom("Thames");
            phone.Tap("btnContinue");
            phone.WaitFor<ResourceBooking>();
            phone.Type("Title", "Budget review");
            phone.Type("Notes", "Bring the figures");
            // Confirm picks the "Annual review" matter and code 4100, which is why the chargeback
            // checks below expect both.
            phone.Confirm();
            var reference = phone.Reference();

            var booking = server.MyBookings(Jane).Single();
            Assert.Equal(reference, (string)booking["ReferenceNumber"]);
            Assert.Equal("Budget review", (string)booking["Title"]);
            Assert.Equal("Bring the figures", (string)booking["Notes"]);
            // The chargebacks are turned into JSON text so that Contains matches the values
            // wherever they appear.
            var chargebacks = server.Get("/api/Chargeback/GetChargebacksForBooking/" + booking["BookingId"]).ToJsonString();
            Assert.Contains("Annual review", chargebacks);
            Assert.Contains("4100", chargebacks);
        }

        [Fact]
        public void BookADeskAndItIsNoLongerAvailable()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            phone.Search("frmBookDesk", "First half");
            // The "DeskBtn" part narrows the matched row to its booking button, which is the view
            // that gets tapped.
            phone.Tap(phone.Row((Resource r) => r.ResourceName == "Desk 1.01", "DeskBtn"));
            phone.Confirm();
            Assert.Equal(phone.Reference(), (string)server.MyBookings(Jane).Single()["ReferenceNumber"]);

            // Searches the same day and half again to see whether the booked desk is still
            // offered.
            phone.Tap("Home");
            phone.Search("frmBookDesk", "First half");
            // Waits until a row for another desk shows, so the list has loaded; checked against a
            // list that had not loaded yet, the next assertion would pass for nothing.
            phone.Row((Resource r) => r.ResourceName == "Desk 1.02");
            Assert.DoesNotContain("Desk 1.01", phone.Shown<Resource>("AvailableDeskView").Select(r => r.ResourceName));
        }

        [Fact]
        public void AddServicesWithQuantitiesWithinTheStock()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            phone.OpenRoom("Thames");
            phone.Tap("btnService");
            phone.WaitFor<ResourceService>();

            // The same row view is used for every tap below and for reading the quantity, because
            // Row hands back one cell per item.
            var flipChart = phone.Row((ResourceAddon a) => a.AddOnName == "Flip chart");
            phone.Tap(phone.Text("Flip chart", flipChart));
            // Three taps on + bring up the max-quantity alert while the quantity reads 3, so the
            // stock caps it there; the − tap after that leaves 2, which the final check expects.
            for (int i = 0; i < 3; i++)
                phone.Tap(phone.Text("+", flipChart));
            phone.WaitForAlert(MessageConstants.Service_MaxQuantity);
            Assert.Equal(3, ((ResourceAddon)flipChart.BindingContext).Quantity);
            phone.Tap(phone.Text("-", flipChart));

            var coffee = phone.Row((ResourceAddon a) => a.AddOnName == "Coffee");
            phone.Tap(phone.Text("Coffee", coffee));
            // The detail page opens from the row's context action whose icon file is "detail"; the
            // row's Parent is the ViewCell that Row built.
            phone.Tap(((ViewCell)coffee.Parent).ContextActions.Single(m => ((FileImageSource)m.IconImageSource).File == "detail"));
            phone.WaitFor<ServiceDetail>();
            // Coffee starts at 1 once it is selected, so five taps on + make the 6 that the stored
            // add-on must show.
            for (int i = 0; i < 5; i++)
                phone.Tap(phone.Text("+"));
            phone.Type("Notes", "Oat milk");
            // Going back to the services page keeps the selections, and the booking goes on from
            // there.
            phone.Tap("btnBack");
            phone.WaitFor<ResourceService>();
            phone.Tap("btnContinue");
            phone.WaitFor<ResourceBooking>();
            phone.Type("Title", "Workshop");
            phone.Confirm();

            // Selecting one add-on twice would make Single() throw, so these checks also require
            // one stored item per add-on.
            var addOns = server.MyBookings(Jane).Single()["AddOns"]["AddOnItems"].AsArray();
            Assert.Equal(2, (int)addOns.Single(a => (string)a["ResourceName"] == "Flip chart")["ResourceQuantity"]);
            var ordered = addOns.Single(a => (string)a["ResourceName"] == "Coffee");
            Assert.Equal(6, (int)ordered["ResourceQuantity"]);
            Assert.Equal("Oat milk", (string)ordered["Notes"]);
        }

        [Fact]
        public void AddAColleagueAVisitorAndANewVisitor()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            phone.OpenRoom("Thames");
            phone.Tap("btnAttendees");
            phone.WaitFor<AddAttendees>();

            phone.Tap("lblSearchColleague");
            // The text is typed letter by letter so that search-as-you-type sees each prefix.
            phone.TypeInto(phone.Find<InputView>("searchIntColleague"), "Raj");
            phone.TapRow<SearchUser>("IntColleagueList", u => u.DisplayName == "Raj Patel");
            phone.Tap("lblSearchColleagueExt");
            phone.TypeInto(phone.Find<InputView>("searchExtColleague"), "Acme");
            phone.TapRow<SelectedAttendeesList>("ExtColleagueList", v => v.FirstName.StartsWith("Client Chris"));
            phone.Tap("lblSearchColleagueExt");
            phone.TypeInto(phone.Find<InputView>("searchExtColleague"), "Dana");
            // The add-visitor form has to be visible before its fields take text.
            Phone.Wait(() => Phone.Main(() => phone.Find<View>("ExtUserAddLayout").IsVisible), "the new visitor form");
            phone.Type("ExtFirstName", "Dana");
            phone.Type("ExtLastName", "Visitor");
            phone.Type("ExtEmail", "dana@example.org");
            phone.Type("ExtCompany", "Globex");
            phone.Tap("btnAddExtUser");
            // Counts only the attendee rows that are visible, which are one colleague and two
            // visitors.
            Phone.Wait(() => phone.Shown<SelectedAttendeesList>("SelectedAttendeesList").Count(a => a.IsVisible) == 3, "three attendees");
            phone.Tap("btnContinue");
            phone.WaitFor<ResourceBooking>();
            phone.Type("Title", "Client visit");
            phone.Confirm();

            var attendees = server.MyBookings(Jane).Single()["Attendees"]["AttendeeItems"].AsArray().Select(a => (string)a["Name"]).ToList();
            Assert.Contains("Raj Patel", attendees);
            Assert.Contains("Chris Client", attendees);
            Assert.Contains("Dana Visitor", attendees);
            // The newly added visitor must also be stored on the server, where a visitor search by
            // company finds the email.
            Assert.Contains("dana@example.org", server.Post("/api/Visitor/GetVisitorNameList", new { searchPhrase = "Globex" }).ToJsonString());
        }

        [Fact]
        public void CancelOneResourceOfAMultiResourceBooking()
        {
            using var server = new BookingServerProcess();
            var start = Booking.Day.AddHours(10);
            // All three items cover the same hour, and each gets its own BookingItemId, so one of
            // them can be cancelled alone.
            var items = new[] { Thames, Severn, Desk }.Select(r => new { ResourceId = r, Start = start, Finish = start.AddHours(1), BookingItemId = Guid.NewGuid() });
            // Seeding through the API skips the booking screens, so the test starts at My
            // bookings.
            server.Post("/api/booking", new { OwnerId = Jane, Title = "Two rooms and a desk", BookingItems = items });
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            phone.Tap("frmMyBooking");
            phone.WaitFor<Views.MyBookings>();
            phone.TapRow<ResourceItem>("BookingList", r => r.ResourceName == "Severn");
            phone.WaitFor<BookingDetails>();
            phone.Tap("CancelBooking");
            phone.WaitFor<MultiBookingCancelPopup>();
            phone.Tap("btnConfirm");
            // Success means reaching the confirmation page with its Home1 button.
            Phone.Wait(() => Phone.Main(() => phone.Page is BookingConfirmation) && phone.Shows("Home1"), "the cancellation");

            var booking = server.MyBookings(Jane).Single();
            // Names are sorted before they are compared, so the order the server returns them in
            // does not matter.
            Assert.Equal(new[] { "Desk 1.01", "Thames" }, booking["Resources"]["ResourceItems"].AsArray().Select(r => (string)r["ResourceName"]).OrderBy(n => n));

            // With the server out of reach, cancelling another resource fails: no cancellation is shown.
            phone.Tap("Home1");
            phone.Tap("frmMyBooking");
            phone.TapRow<ResourceItem>("BookingList", r => r.ResourceName == "Thames");
            phone.WaitFor<BookingDetails>();
            phone.Tap("CancelBooking");
            phone.WaitFor<MultiBookingCancelPopup>();
            // The server is disposed after the cancel popup opens and before confirming, so only
            // the cancel call itself fails.
            server.Dispose();
            phone.Tap("btnConfirm");
            // The confirmation page must not appear; Phone.Wait ends in a TimeoutException when
            // its condition never holds.
            Assert.Throws<TimeoutException>(() => Phone.Wait(() => phone.Page as BookingConfirmation, "the cancellation", 5));
        }

        [Fact]
        public void EditTheServicesAndTitleOfABooking()
        {
            using var server = new BookingServerProcess();
            var start = Booking.Day.AddHours(10);
            // The room item's id is also the add-on's ParentBookingItemId, which ties the service
            // to that room.
            var room = Guid.NewGuid();
            server.Post("/api/booking", new
            {
                OwnerId = Jane, Title = "Planning", BookingItems = new object[]
                {
                    new { ResourceId = Thames, Start = start, Finish = start.AddHours(1), BookingItemId = room },
                    new { ResourceId = "ad000000-0000-4000-8000-000000000005", ParentBookingItemId = room, ResourceQuantity = 1 }
                }
            });
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            phone.Tap("frmMyBooking");
            phone.TapRow<ResourceItem>("BookingList", r => r.ResourceName == "Thames");
            phone.WaitFor<BookingDetails>();
            // Waits for the services button to show before tapping it.
            Phone.Wait(() => Phone.Main(() => phone.Find<Button>("btnAddServices").IsVisible), "the services button");
            phone.Tap("btnAddServices");
            phone.WaitFor<ResourceService>();
            // The row must be the preselected one from the seeded booking; one tap on + takes it
            // from the seeded 1 to the 2 checked at the end.
            phone.Tap(phone.Text("+", phone.Row((ResourceAddon a) => a.AddOnName == "Flip chart" && a.IsSelected)));
            phone.Tap(phone.Text("Coffee", phone.Row((ResourceAddon a) => a.AddOnName == "Coffee")));
            phone.Tap("btnContinue");
            phone.WaitFor<ResourceBooking>();
            // The booking form opens with the seeded title already filled in.
            Assert.Equal("Planning", Phone.Main(() => phone.Find<Entry>("Title").Text));
            phone.Type("Title", "Planning, with coffee");
            // A client-matter and a cost code picked, then reset, are not kept.
            phone.PickChargeback("Office move", "ENG", "5200");
            foreach (var field in new[] { "Client", "GL Code" })
            {
                // The reset button is the only Button in the same layout as the entry.
                var entry = phone.Entry(field);
                var reset = Phone.Main(() => ((Layout<View>)entry.Parent).Children.OfType<Button>().Single());
                // The yes answer is queued before the tap that needs it.
                phone.Answer(true);
                phone.Tap(reset);
                // A reset counts as done once its button hides and the entry can be edited again.
                Phone.Wait(() => Phone.Main(() => !reset.IsVisible && entry.IsEnabled), "the reset " + field);
            }
            // Confirm then picks the usual matter and code, so only those end up stored.
            phone.Confirm();

            var booking = server.MyBookings(Jane).Single();
            Assert.Equal("Planning, with coffee", (string)booking["Title"]);
            var chargebacks = server.Get("/api/Chargeback/GetChargebacksForBooking/" + booking["BookingId"]).ToJsonString();
            Assert.DoesNotContain("Office move", chargebacks);
            Assert.DoesNotContain("5200", chargebacks);
            Assert.Contains("Annual review", chargebacks);
            var addOns = booking["AddOns"]["AddOnItems"].AsArray();
            Assert.Equal(2, (int)addOns.Single(a => (string)a["ResourceName"] == "Flip chart")["ResourceQuantity"]);
            Assert.Equal(1, (int)addOns.Single(a => (string)a["ResourceName"] == "Coffee")["ResourceQuantity"]);
        }

        [Fact]
        public void CancelFromTheConfirmationFreesTheRoom()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            // BookRoom ends on the confirmation page, where the Cancel button is.
            phone.BookRoom("Severn", "Stand-up");
            phone.Answer(true);
            phone.Tap("Cancel");
            Phone.Wait(() => phone.Shows("Home1"), "the cancellation");
            // After the cancel no booking is left, and booking the same room and time again below
            // must succeed.
            Assert.Empty(server.MyBookings(Jane));

            phone.Tap("Home1");
            phone.BookRoom("Severn", "Stand-up");
            Assert.Single(server.MyBookings(Jane));

            // With the server out of reach, the cancel fails and says so.
            server.Dispose();
            phone.Answer(true);
            phone.Tap("Cancel");
            phone.WaitForAlert(MessageConstants.API_Internal_Error);
            // The app stays on the confirmation page rather than going back home.
            Assert.False(phone.Shows("Home1"));
        }
    }

    /// <summary>The user's steps and checks that the booking jobs share.</summary>
    static class Booking
    {
        /// <summary>The next weekday at least two days ahead, outside the seeded holidays.</summary>
        public static DateTime Day
        {
            // Computed again on each read from DateTime.Today; for example, from 23 December it
            // starts at the 25th, skips the 25th to the 31st and 1 January, and lands on the first
            // weekday from 2 January on.
            get
            {
                var day = DateTime.Today.AddDays(2);
                // Skips Saturdays, Sundays, 25 to 31 December and 1 January.
                while (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday || (day.Month == 12 && day.Day >= 25) || (day.Month == 1 && day.Day == 1))
                    day = day.AddDays(1);
                return day;
            }
        }

        /// <summary>From the booking options, taps the tile, picks the day and finds what is free.</summary>
        public static void Search(this Phone phone, string tile, string timeOption = null)
        {
            phone.WaitFor<BookingOption>();
            phone.Tap(tile);
            phone.WaitFor<SearchResource>();
            var propertyList = phone.Find<Picker>("propertyList");
            // Waits for a property to be selected and the search settings to load, so the form is
            // ready before the date is set.
            Phone.Wait(() => Phone.Main(() => propertyList.SelectedIndex >= 0 && ((SearchResource)phone.Page).ViewModel.IsSettingsLoaded), "the search form");
            var date = phone.Find<DatePicker>("startDate");
            Phone.Main(() => date.Date = Day);
            // With no time option, the form's default time is used.
            if (timeOption != null)
                phone.Tap(phone.Text(timeOption));
            phone.Tap("Search");
            phone.WaitFor<AvailableResource>();
        }

        /// <summary>Searches the rooms and opens the room's details.</summary>
        public static void OpenRoom(this Phone phone, string room)
        {
            phone.Search("frmBookRoom");
            phone.TapRow<Resource>("AvailableRoomView", r => r.ResourceName == room);
            phone.WaitFor<ResourceDetails>();
        }

        /// <summary>Opens the room, goes on to the booking form and books it with the chargeback codes.</summary>
        public static void BookRoom(this Phone phone, string room, string title)
        {
            phone.OpenRoom(room);
            phone.Tap("btnContinue");
            phone.WaitFor<ResourceBooking>();
            phone.Type("Title", title);
            phone.Confirm();
        }

        /// <summary>On the booking form: picks a client-matter and a cost code (the booking type asks for both) and confirms.</summary>
        public static void Confirm(this Phone phone)
        {
            // Always the same matter, department and code, which the tests look for in the stored
            // chargebacks.
            phone.PickChargeback("Annual review", "FIN", "4100");
            phone.Tap("confirmBooking");
            phone.WaitFor<BookingConfirmation>();
        }

        /// <summary>On the booking form: picks Acme's matter and the department's cost code.</summary>
        public static void PickChargeback(this Phone phone, string matter, string department, string code)
        {
            // Reads the form's view model to wait until both the client-matter and the code
            // lookups are shown.
            var form = (ResourceDetailViewModel)phone.WaitFor<ResourceBooking>().BindingContext;
            Phone.Wait(() => form.IsClientMatterVisible && form.IsCodeLookupVisible, "the client-matter and code fields");
            // Types the client prefix, then taps the matter row the search brings up.
            phone.TypeInto(phone.Entry("Client"), "Acme");
            phone.Tap(phone.Row((ClientMatter c) => c.MatterName == matter));
            phone.TypeInto(phone.Entry("GL Code"), department);
            // The code row is matched on Field2, the column that holds the code.
            phone.TapRow<CodeLookup>("codeLookupList", c => c.Field2 == code);
        }

        /// <summary>The reference number the confirmation shows.</summary>
        public static string Reference(this Phone phone)
        {
            // Polls until the label has text.
            return Phone.Wait(() => Phone.Main(() => phone.Find<Label>("bookingRef").Text), "the reference number");
        }

        /// <summary>The items a list on the page shows.</summary>
        public static T[] Shown<T>(this Phone phone, string list)
        {
            var view = phone.Find<ListView>(list);
            // A null ItemsSource gives an empty array, and items that are not of type T are left
            // out.
            return Phone.Main(() => view.ItemsSource?.OfType<T>().ToArray() ?? new T[0]);
        }

        /// <summary>The entry on the page shown whose placeholder starts so.</summary>
        public static Entry Entry(this Phone phone, string placeholder)
        {
            // A null placeholder never matches; when several entries match, the first one in page
            // order is taken.
            return Phone.Wait(() => Phone.Main(() => Phone.Descendants(phone.Page).OfType<Entry>().FirstOrDefault(e => e.Placeholder?.StartsWith(placeholder) == true)), "entry " + placeholder);
        }

        /// <summary>
        /// Holds one built cell per list item without keeping the item alive, so repeated Row calls
        /// for the same item return the same view.
        /// </summary>
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, ViewCell> Cells = new System.Runtime.CompilerServices.ConditionalWeakTable<object, ViewCell>();

        /// <summary>The shown row of a list on the page whose item matches (the view a finger lands on).</summary>
        public static View Row<T>(this Phone phone, Func<T, bool> match, string part = null)
        {
            return Phone.Wait(() => Phone.Main(() =>
            {
                // Only visible lists that have items are searched, in page order, and the first
                // match wins.
                foreach (var list in Phone.Descendants(phone.Page).OfType<ListView>().Where(l => l.IsVisible && l.ItemsSource != null))
                {
                    // A grouped list's ItemsSource holds groups, so each group is enumerated to
                    // reach the items.
                    var items = list.IsGroupingEnabled ? list.ItemsSource.Cast<System.Collections.IEnumerable>().SelectMany(g => g.Cast<object>()) : list.ItemsSource.Cast<object>();
                    var item = items.FirstOrDefault(i => i is T shown && match(shown));
                    if (item != null)
                    {
                        // The cell is made from the list's template, with a selector resolved for
                        // this item, then given the list as parent and the item as BindingContext.
                        var row = Cells.GetValue(item, _ =>
                        {
                            var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                            var cell = (ViewCell)template.CreateContent();
                            cell.Parent = list;
                            cell.BindingContext = item;
                            return cell;
                        }).View;
                        // With a part given, returns the first descendant whose StyleId equals it;
                        // First throws if the row has none.
                        return part == null ? row : Phone.Descendants(row).OfType<View>().First(v => v.StyleId == part);
                    }
                }
                // Returning null keeps Phone.Wait polling until a row shows.
                return null;
            }), "a row of " + typeof(T).Name);
        }

        /// <summary>Types into the view letter by letter, as a keyboard does.</summary>
        public static void TypeInto(this Phone phone, InputView view, string text)
        {
            // Sets each prefix in turn; for "Raj" that is "R", then "Ra", then "Raj". Empty text
            // sets nothing.
            for (int i = 1; i <= text.Length; i++)
                Phone.Main(() => view.Text = text.Substring(0, i));
        }

        /// <summary>The label or button on the page shown (or in the given view) with that text.</summary>
        public static Element Text(this Phone phone, string text, Element within = null)
        {
            // Compares trimmed Label or Button text, searching within the given element, or the
            // whole page when none is given.
            return Phone.Wait(() => Phone.Main(() => Phone.Descendants(within ?? phone.Page).FirstOrDefault(e => (e is Label l ? l.Text : (e as Button)?.Text)?.Trim() == text)), "the text " + text);
        }

        /// <summary>
        /// Posts the user id to the server's MyBooking endpoint and returns its Bookings array.
        /// </summary>
        public static JsonArray MyBookings(this BookingServerProcess server, string userId)
        {
            return server.Post("/api/Booking/MyBooking", new { UserId = userId })["Bookings"].AsArray();
        }
    }
}
