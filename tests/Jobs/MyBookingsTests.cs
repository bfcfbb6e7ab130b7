/*
 * Tests the My Bookings list and the booking details page, using bookings set up directly on the
 * server. Only the signed-in user's bookings are listed, grouped by day. Check-in is offered only
 * close to a booking's start, and only once before check-out. Seeded holds the server's seeded ids
 * and reads a booking back through the app's own MyBooking endpoint, so each step is checked
 * against what the server stores and not only against what the page shows.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using ResourceItem = ELBEREN.Models.Booking.ResourceItem;
using ELBEREN.ViewModels;
using ELBEREN.Views;
using Xamarin.Forms;
using Xunit;

namespace ELBEREN.Tests.Jobs
{
    [Collection("app")]
    public class MyBookingsTests
    {
        [Fact]
        public void TheListGroupsTheUsersBookingsByDayAndABookingShowsItsDetails()
        {
            using var server = new BookingServerProcess();
            // Book takes London times, so hours are added to London midnight; for example, Thames
            // runs 10:00 to 11:00 tomorrow.
            var tomorrow = BookingServerProcess.LondonNow.Date.AddDays(1);
            server.Book(Seeded.Jane, Seeded.Thames, tomorrow.AddHours(10), tomorrow.AddHours(11), "Planning");
            server.Book(Seeded.Jane, Seeded.Severn, tomorrow.AddDays(1).AddHours(14), tomorrow.AddDays(1).AddHours(15), "Review");
            // Seeded.Raj's booking on the same room and day must not appear in the list.
            server.Book(Seeded.Raj, Seeded.Thames, tomorrow.AddHours(12), tomorrow.AddHours(13), "Not Jane's");
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");

            phone.Tap("frmMyBooking");
            var page = phone.WaitFor<MyBookings>();
            // Reads the view model's grouped items rather than the rendered rows; the
            // null-conditional gives null until the groups exist, which keeps Wait polling. Each
            // group becomes a string such as "<weekday>: Thames".
            var days = Phone.Wait(() => Phone.Main(() => ((MyBookingsViewModel)page.BindingContext).GroupedResourcesTemp?
                .Select(g => g.DayOfWeek + ": " + string.Join(", ", g.Select(r => r.ResourceName))).ToList()), "the bookings listed");
            // Each day holds exactly one of the user's resources, in date order, because the other
            // user's Thames booking is left out.
            Assert.Equal(new[] { $"{tomorrow:dddd}: Thames", $"{tomorrow.AddDays(1):dddd}: Severn" }, days);

            phone.TapRow<ResourceItem>("BookingList", r => r.ResourceName == "Severn");
            var details = phone.WaitFor<BookingDetails>();
            var shown = Phone.Main(() => ((ResourceDetailViewModel)details.BindingContext).ResourceItem);
            Assert.Equal(("Severn", "Review", "14:00", "15:00"), (shown.ResourceName, shown.BookingTitle, shown.StartTimeUpdated, shown.EndTimeUpdated));
        }

        [Fact]
        public void TheUserChecksInWithinTheWindowOnlyOnceThenChecksOut()
        {
            using var server = new BookingServerProcess();
            var now = BookingServerProcess.LondonNow;
            // The start is five minutes ahead, so this booking is inside the check-in window; the
            // Severn booking, three hours ahead, is outside it.
            var booking = server.Book(Seeded.Jane, Seeded.Thames, now.AddMinutes(5), now.AddMinutes(65), "Stand-up");
            server.Book(Seeded.Jane, Seeded.Severn, now.AddHours(3), now.AddHours(4), "Later");
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");

            phone.Tap("frmMyBooking");
            phone.WaitFor<MyBookings>();
            phone.TapRow<ResourceItem>("BookingList", r => r.ResourceName == "Severn");
            var details = phone.WaitFor<BookingDetails>();
            // Read once the page has loaded the booking (its loader stops).
            Phone.Wait(() => Phone.Main(() => !Phone.Descendants(details).OfType<ActivityIndicator>().Any(a => a.IsRunning)), "the booking's details");
            Assert.False(Phone.Main(() => phone.Find<Button>("btnCheckIn").IsVisible), "check-in is offered three hours early");

            // Pops the details page on the main thread to get back to the list without a tap.
            Phone.Main(() => phone.Page.Navigation.PopAsync());
            phone.WaitFor<MyBookings>();
            phone.TapRow<ResourceItem>("BookingList", r => r.ResourceName == "Thames");
            phone.WaitFor<BookingDetails>();
            Phone.Wait(() => Phone.Main(() => phone.Find<Button>("btnCheckIn").IsVisible), "the check-in button");
            phone.Tap("btnCheckIn");
            phone.WaitFor<ScanConfirmation>();
            // booking is the id Book returned; Booked reads its first item, whose MeetingStatus
            // must be 2 once the confirmation page is shown.
            Assert.Equal(2, server.Booked(booking)["MeetingStatus"].GetValue<int>());

            // Goes home and reopens the same booking, so the details page is built again from the
            // server's state after the check-in.
            phone.Tap("Home1");
            phone.WaitFor<BookingOption>();
            phone.Tap("frmMyBooking");
            phone.WaitFor<MyBookings>();
            phone.TapRow<ResourceItem>("BookingList", r => r.ResourceName == "Thames");
            phone.WaitFor<BookingDetails>();
            Phone.Wait(() => Phone.Main(() => phone.Find<Button>("btnCheckOut").IsVisible), "the check-out button");
            // After check-in the same booking offers check-out instead of a second check-in.
            Assert.False(Phone.Main(() => phone.Find<Button>("btnCheckIn").IsVisible), "check-in is offered twice");
            phone.Tap("btnCheckOut");
            phone.WaitFor<ScanConfirmation>();
            // Check-out must leave the same booked item with MeetingStatus 3.
            Assert.Equal(3, server.Booked(booking)["MeetingStatus"].GetValue<int>());
        }
    }

    /// <summary>Seeded ids, and bookings made on the server through its HTTP API to set up a test.</summary>
    internal static class Seeded
    {
        /// <summary>
        /// Ids of seeded users and resources. The tests pass these to Book, and Admin to the scan
        /// lookup.
        /// </summary>
        public const string Admin = "7a000000-0000-4000-8000-000000000001";
        public const string Jane = "7a000000-0000-4000-8000-000000000002";
        public const string Raj = "7a000000-0000-4000-8000-000000000004";
        public const string Thames = "d1000000-0000-4000-8000-000000000001";
        public const string Severn = "d1000000-0000-4000-8000-000000000002";

        /// <summary>The booking as the server now holds it: its first booked resource.</summary>
        public static JsonNode Booked(this BookingServerProcess server, string bookingId)
        {
            // The anonymous type serialises as bookingId, and the answer is read as
            // Bookings[0].Resources.ResourceItems[0]. An answer with no booking fails here with an
            // exception instead of giving null.
            return server.Post("/api/Booking/MyBooking", new { bookingId })["Bookings"]![0]!["Resources"]!["ResourceItems"]![0];
        }
    }
}
