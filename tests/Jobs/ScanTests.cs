/*
 * Tests the scan flow. Scanning a resource's sticker code opens the scan details page, which
 * checks in, extends, checks out or books the resource now, and each step is confirmed against the
 * server. An admin test gives a resource a new scan code, is refused a code that another resource
 * already uses, and uploads a photo picked from the device's Pictures folder. The Scanning helpers
 * reach the scan page from the booking options and feed a code to the scanner view once it is
 * scanning; ScannedResource asks the server which resource a code names.
 */
using System;
using System.IO;
using SearchResource = ELBEREN.Models.Admin.SearchResource;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using ELBEREN.Views;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using Xunit;

namespace ELBEREN.Tests.Jobs
{
    [Collection("app")]
    public class ScanTests
    {
        [Fact]
        public void ScanningTheStickerChecksInExtendsAndChecksOutTheUsersBookingNow()
        {
            using var server = new BookingServerProcess();
            var now = BookingServerProcess.LondonNow;
            // Starting five minutes ahead puts the booking inside the check-in window; each later
            // scan of the same sticker finds this booking again.
            var booking = server.Book(Seeded.Jane, Seeded.Thames, now.AddMinutes(5), now.AddMinutes(65), "Stand-up");
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");

            phone.ScanSticker("QR-THAMES-01");
            phone.WaitFor<ScanDetail>();
            phone.Tap("btnCheckIn");
            phone.WaitFor<ScanConfirmation>();
            Assert.Equal(2, server.Booked(booking)["MeetingStatus"].GetValue<int>());

            phone.Tap("Home1");
            phone.ScanSticker("QR-THAMES-01");
            phone.WaitFor<ScanDetail>();
            // Read before extending, so the assertion can require the stored finish to move by
            // exactly the 30 minutes chosen.
            var finish = server.Booked(booking)["FinishWithBreakDownTime"].GetValue<DateTime>();
            // Picks the first extension item whose text starts with 00:30; Select retries until
            // the picker holds such an item.
            phone.Select("extendHours", item => item.ToString().StartsWith("00:30"));
            phone.Tap("btnExtend");
            phone.WaitFor<ScanConfirmation>();
            Assert.Equal(finish.AddMinutes(30), server.Booked(booking)["FinishWithBreakDownTime"].GetValue<DateTime>());

            phone.Tap("Home1");
            phone.ScanSticker("QR-THAMES-01");
            phone.WaitFor<ScanDetail>();
            phone.Tap("btnCheckOut");
            phone.WaitFor<ScanConfirmation>();
            Assert.Equal(3, server.Booked(booking)["MeetingStatus"].GetValue<int>());
        }

        [Fact]
        public void AnUnknownCodeIsRefusedAndAFreeResourceIsBookedNow()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");

            phone.ScanSticker("QR-NOWHERE-99");
            // The refusal alert must contain the unknown code, and the scan page stays shown.
            phone.WaitForAlert("QR-NOWHERE-99");
            Assert.IsType<ScanResource>(phone.Page);

            // ShowCamera rather than ScanSticker: the scan page is still open, so the booking
            // options tile must not be tapped again.
            phone.ShowCamera("QR-SEVERN-02");
            phone.WaitFor<ScanDetail>();
            phone.Tap("btnBookThisRoom");
            phone.WaitFor<ScanConfirmation>();
            // Lists all of the user's bookings on the server; exactly one must exist, so booking
            // the room made a single booking.
            var mine = server.Post("/api/Booking/MyBooking", new { UserId = Seeded.Jane })["Bookings"]!.AsArray();
            var item = Assert.Single(mine)!["Resources"]!["ResourceItems"]![0]!;
            Assert.Equal("Severn", item["ResourceName"]!.GetValue<string>());
            // The booked start must lie within the two minutes before this check, measured with
            // DateTime.UtcNow, so the room was booked from the time of the tap.
            Assert.InRange(item["StartWithSetUpTime"]!.GetValue<DateTime>(), DateTime.UtcNow.AddMinutes(-2), DateTime.UtcNow);
        }

        [Fact]
        public void AnAdminGivesAResourceANewScanCodeButNotOneInUseAndANewPhoto()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("admin", "Admin#2024");

            // Opens the menu through the first child of the hamburger stack. The update-resource
            // entry is then found by name on the Home master page, reached through
            // Application.Current.MainPage.
            phone.Tap(Phone.Main(() => phone.Find<StackLayout>("humburgerStack").Children[0]));
            phone.Tap(Phone.Main(() => ((Home)Application.Current.MainPage).Master.FindByName<View>("stkUpdateResource")));
            phone.WaitFor<FindResource>();
            phone.Type("find_Resource", "Tham");
            phone.TapRow<SearchResource>("resourceList", r => r.Name == "Thames");
            phone.WaitFor<UpdateResource>();
            phone.Tap("imgEditScanCode");
            phone.ShowCamera("QR-THAMES-NEW");
            // Waits until the editor shows the new code. The server must then map the new code to
            // Thames and the old code to no resource.
            Phone.Wait(() => Phone.Main(() => phone.Find<Editor>("lblScanCode").Text == "QR-THAMES-NEW"), "the new scan code shown");
            Assert.Equal("Thames", server.ScannedResource("QR-THAMES-NEW"));
            Assert.Null(server.ScannedResource("QR-THAMES-01"));

            phone.Tap("imgEditScanCode");
            phone.ShowCamera("QR-SEVERN-02");
            // Severn's code is already in use, so the duplicate alert must appear, and neither
            // resource's code may change.
            phone.WaitForAlert(MessageConstants.UpdateScanCode_Duplicate);
            Assert.Equal("QR-THAMES-NEW", Phone.Main(() => phone.Find<Editor>("lblScanCode").Text));
            Assert.Equal("Thames", server.ScannedResource("QR-THAMES-NEW"));
            Assert.Equal("Severn", server.ScannedResource("QR-SEVERN-02"));

            // A small byte array is written as thames.jpg under Pictures in the phone's Home
            // folder; the server must later give back the same bytes.
            var photo = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
            Directory.CreateDirectory(Path.Combine(phone.Home, "Pictures"));
            File.WriteAllBytes(Path.Combine(phone.Home, "Pictures", "thames.jpg"), photo);
            // Queued before the tap, so the photo-choice question the tap raises is answered when
            // it appears.
            phone.Answer(MessageConstants.Profile_ChoosePhoto);
            phone.Tap("imgResourcePhoto");
            var page = (AdminResourceViewModel)phone.Page.BindingContext;
            // Waits for the view model to hold the new image file name, then fetches that image
            // from the server's image endpoint to compare the bytes.
            var image = Phone.Wait(() => Phone.Main(() => page.ResourceDetail?.ImageFileUrl), "the resource's new photo");
            using var client = new System.Net.Http.HttpClient();
            Assert.Equal(photo, client.GetByteArrayAsync($"{server.Url}/api/Image/Resource/{image}").Result);
        }
    }

    internal static class Scanning
    {
        /// <summary>The name of the resource the server answers a scan of the code with (null: none).</summary>
        public static string ScannedResource(this BookingServerProcess server, string code)
        {
            // Scans as Seeded.Admin. If ResourceLite or its name is missing, the result is null,
            // which the admin test uses for a code that no longer finds a resource.
            var answer = server.Post("/api/Booking/ScanResourceForCheckInCheckout", new { ScanCode = code, AppUserId = Seeded.Admin });
            return answer["ResourceLite"]?["ResourceName"]?.GetValue<string>();
        }

        /// <summary>Taps the scan tile on the booking options and shows the camera the sticker's code.</summary>
        public static void ScanSticker(this Phone phone, string code)
        {
            // Requires the booking options page, so after a confirmation the tests first tap
            // Home1.
            phone.WaitFor<BookingOption>();
            phone.Tap("frmScan");
            phone.WaitFor<ScanResource>();
            phone.ShowCamera(code);
        }

        /// <summary>Shows the scan page's camera a code, once it is looking.</summary>
        public static void ShowCamera(this Phone phone, string code)
        {
            var camera = phone.Find<ZXingScannerView>("zxing");
            // Feeds the code only once the view is both scanning and analyzing; the Scan call runs
            // on the main thread.
            Phone.Wait(() => Phone.Main(() => camera.IsScanning && camera.IsAnalyzing), "the camera");
            Phone.Main(() => camera.Scan(code));
        }
    }
}
