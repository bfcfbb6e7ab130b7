using System;
using System.Linq;
using System.Threading.Tasks;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Models.Scan;
using ELBEREN.Services;
using Xunit;
using MobileCryptography = ELBEREN.Common.Mobile.Cryptography;

namespace ELBEREN.Tests
{
    /// <summary>
    /// The booking server's rules the jobs rest on, asked through the app's ApiHelper with the address
    /// the app has stored.
    /// </summary>
    [Collection("app")]
    public class ServerRulesTests
    {
        private const string Thames = "d1000000-0000-4000-8000-000000000001";
        private readonly ApiHelper api = new ApiHelper();

        [Fact]
        public async Task LoginChecksThePasswordAndAvailabilityFollowsBookingsHoldsAndCancels()
        {
            using var server = new BookingServerProcess();
            Phone.Start(server.Url).WaitFor<Views.Login>();

            Assert.False((await LogIn("Wrong#1")).IsAuthenticated);
            var user = await LogIn("Welcome#1");
            Assert.True(user.IsAuthenticated);

            DateTime start = DateTime.UtcNow.Date.AddDays(1).AddHours(10), end = start.AddHours(1);
            Assert.Contains(Thames, await Free(start, end));

            var hold = new BlockedResource { ResourceId = Thames, StartUTC = start, StartWithSetUpUTC = start, FinishUTC = end, FinishWithBreakDownUTC = end };
            Assert.Single(await api.PostJsonAsync<object, BlockedResource[]>("/api/BlockResource/SaveBlockResourceList", new[] { hold }));
            var search = await api.PostJsonAsync<object, ResourceList>("/api/Resource/AvailableResourcesWithFilter", new { BeginTime = start, EndTime = end });
            Assert.Contains(search.BlockedResourceTimings, b => b.ResourceId == Thames);
            Assert.Empty(await api.PostJsonAsync<object, BlockedResource[]>("/api/BlockResource/SaveBlockResourceList", new[] { hold }));

            Assert.False((await Book(user, start.AddMinutes(30), end.AddMinutes(30))).WasBookingProcessed);

            var booking = await Book(user, start.AddHours(1), end.AddHours(1));
            Assert.True(booking.WasBookingProcessed);
            Assert.DoesNotContain(Thames, await Free(start.AddHours(1), end.AddHours(1)));
            Assert.Equal(2, (await Book(user, start.AddHours(1), end.AddHours(1))).ErrorCode);

            var cancelled = await api.PostJsonAsync<object, Booking>("/api/booking/cancelbooking", new { APPUSERID = user.AppUserId, booking.BookingId });
            Assert.Equal(0, cancelled.ErrorCode);
            Assert.Equal(6, (await api.PostJsonAsync<object, Booking>("/api/booking/cancelbooking", new { APPUSERID = user.AppUserId, booking.BookingId })).ErrorCode);
            Assert.Contains(Thames, await Free(start.AddHours(1), end.AddHours(1)));
            Assert.True((await Book(user, start.AddHours(1), end.AddHours(1))).WasBookingProcessed);
        }

        [Fact]
        public async Task CheckInOpensShortlyBeforeTheStartAndHappensOnce()
        {
            using var server = new BookingServerProcess();
            Phone.Start(server.Url).WaitFor<Views.Login>();
            var user = await LogIn("Welcome#1");
            var now = DateTime.UtcNow;

            var later = await Book(user, now.AddHours(2), now.AddHours(3));
            Assert.Equal(CheckInCheckOutResponseTypeEnum.FutureBooking, (await Check("CheckIn", user, later)).ErrorCode);

            var current = await Book(user, now.AddMinutes(5), now.AddHours(1));
            Assert.Equal(CheckInCheckOutResponseTypeEnum.CanNotCheckOutBookingBeforeCheckIn, (await Check("CheckOut", user, current)).ErrorCode);
            Assert.Equal(CheckInCheckOutResponseTypeEnum.NoError, (await Check("CheckIn", user, current)).ErrorCode);
            Assert.Equal(CheckInCheckOutResponseTypeEnum.BookingAlreadyCheckedIn, (await Check("CheckIn", user, current)).ErrorCode);
            Assert.Equal(CheckInCheckOutResponseTypeEnum.NoError, (await Check("CheckOut", user, current)).ErrorCode);
            Assert.Equal(CheckInCheckOutResponseTypeEnum.BookingAlreadyCheckedOut, (await Check("CheckOut", user, current)).ErrorCode);
        }

        private Task<User> LogIn(string password)
        {
            var encrypted = MobileCryptography.Encrypt(password, new System.Version(Shared.Instance.WebAppVersion));
            return api.PostJsonAsync<UserLogin, User>("/api/Account/Login", new UserLogin { Username = "jane.doe", Password = encrypted });
        }

        private async Task<string[]> Free(DateTime start, DateTime end)
        {
            var found = await api.PostJsonAsync<object, ResourceList>("/api/Resource/AvailableResourcesWithFilter", new { BeginTime = start, EndTime = end });
            return found.AllResources.Select(r => r.ResourceId).ToArray();
        }

        private Task<Booking> Book(User user, DateTime start, DateTime end)
        {
            return api.PostJsonAsync<object, Booking>("/api/booking", new
            {
                OwnerId = user.AppUserId,
                Title = "Planning",
                BookingItems = new[] { new { ResourceId = Thames, Start = start, Finish = end } }
            });
        }

        private async Task<CheckInCheckOutResponse> Check(string action, User user, Booking booking)
        {
            var item = booking.Resources.ResourceItems.Single();
            return await api.PostJsonAsync<object, CheckInCheckOutResponse>("/api/Booking/" + action, new { item.BookingItemId, user.AppUserId });
        }
    }
}
