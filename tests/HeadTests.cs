/*
 * Checks the Android head's start-up device check, its time-zone conversions, and what a changed
 * device-management address does to a saved login; the device test overwrites the static Build
 * fields and restores them in finally.
 */
using System;
using Android.OS;
using ELBEREN.Droid;
using ELBEREN.Droid.Services;
using ELBEREN.Tests.Jobs;
using ELBEREN.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ELBEREN.Tests
{
    /// <summary>The Android head's own rules: the device check, time zones, device management.</summary>
    [Collection("app")]
    public class HeadTests
    {
        [Fact]
        public void AnEmulatorOrATestKeysBuildIsRefusedAndAPlainDeviceStarts()
        {
            // The real Build values, kept as a tuple so finally can put them back even if an
            // assertion fails.
            var plain = (Build.Fingerprint, Build.Model, Build.Manufacturer, Build.Brand, Build.Device, Build.Product, Build.Tags);
            try
            {
                SetBuild(("generic/sdk_gphone_x86/generic_x86:11/RSR1.201013.001/6903271:userdebug/dev-keys", "Android SDK built for x86", "Google", "generic", "generic_x86", "sdk_gphone_x86", "dev-keys"));
                AssertRefused();
                // Copies the real build but marks it test-keys, changing the tags inside the
                // fingerprint too so that both fields agree.
                SetBuild(plain with { Tags = "test-keys", Fingerprint = plain.Fingerprint.Replace(plain.Tags, "test-keys") });
                AssertRefused();
            }
            finally
            {
                SetBuild(plain);
            }
            var before = Application.Current;
            // With the real values back, start-up goes on to the API address page and builds a new
            // Application.
            Phone.Start().WaitFor<UpdateApiUrl>();
            Assert.NotSame(before, Application.Current);
        }

        [Fact]
        public void TimesAreConvertedForIanaAndWindowsZonesAndCasablanca()
        {
            var service = new DeviceInfoService();
            var utc = new DateTime(2026, 7, 1, 12, 0, 0, DateTimeKind.Utc);
            // Each zone comes with its UTC offset at that summer instant: 12:00 UTC should read
            // 13:00 in London and 08:00 in Eastern time.
            foreach (var (zone, hours) in new[] { ("Europe/London", 1), ("Eastern Standard Time", -4), ("Africa/Casablanca", 1) })
            {
                var local = service.GetLocalTime(utc, zone);
                var expected = DateTime.SpecifyKind(utc.AddHours(hours), DateTimeKind.Unspecified);
                Assert.Equal(expected, local.Item1);
                // Item2 from the first conversion is fed back to both other conversions, which
                // must round-trip to the same times.
                Assert.Equal(expected, service.ConvertUTCToUserSpecificDate(utc, local.Item2));
                Assert.Equal(utc, service.ConvertUserSpecificDateToUTC(expected, local.Item2));
            }
        }

        [Fact]
        public void ANewDeviceManagementAddressClearsTheSavedLogin()
        {
            using var first = new BookingServerProcess();
            using var second = new BookingServerProcess();
            var phone = Phone.Start(first.Url);
            phone.WaitFor<Login>();
            phone.Tap("rememberme");
            phone.LogIn("jane.doe", "Welcome#1");

            // This start uses the first phone's home but the second server's address, so the saved
            // login meets a new address.
            var moved = Phone.Start(second.Url, home: phone.Home);
            moved.WaitFor<Login>();
            Assert.False(Phone.Main(() => Application.Current.Properties.ContainsKey("username") || Application.Current.Properties.ContainsKey("password")));
            Assert.True(string.IsNullOrEmpty(Phone.Main(() => moved.Find<Entry>("userName").Text)));
        }

        private static void AssertRefused()
        {
            var before = Application.Current;
            var activity = AndroidHost.Launch(typeof(MainActivity).Assembly);
            // A refusal shows as the activity finishing without a new Application being set.
            Assert.True(activity.IsFinishing);
            Assert.Same(before, Application.Current);
        }

        private static void SetBuild((string Fingerprint, string Model, string Manufacturer, string Brand, string Device, string Product, string Tags) build)
        {
            (Build.Fingerprint, Build.Model, Build.Manufacturer, Build.Brand, Build.Device, Build.Product, Build.Tags) = build;
        }
    }
}
