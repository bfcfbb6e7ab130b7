/*
 * Drives the app's profile area end to end: the primary property and language shown, picking a
 * profile photo, saving a favourite with a default area, setting statuses for one day and for a
 * span of days, and reporting an unobserved task exception to the server. Each test starts its own
 * server and Phone and logs in. The tests that check what is kept start a second Phone with home
 * set to the first one's Home, so the restarted app reads what the first run saved. Private
 * helpers find week days, status choices and favourite labels on the page shown and read their
 * colours or text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ELBEREN.Models;
using ELBEREN.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ELBEREN.Tests.Jobs
{
    /// <summary>
    /// Shares the "app" collection with BookingTests, so none of these run in parallel with those.
    /// </summary>
    [Collection("app")]
    public class ProfileTests
    {
        [Fact]
        public void ProfileShowsThePropertyAndLanguageAndKeepsAPickedPhotoAfterARestart()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            phone.Tap("imgProfileSVG1");
            phone.WaitFor<ProfilePage>();

            var property = phone.Find<Picker>("propertyList");
            var language = phone.Find<Picker>("languageList");
            // Polls until the picker's selected item is a Property, then compares its name.
            Assert.Equal("London HQ", Phone.Wait(() => Phone.Main(() => (property.SelectedItem as Property)?.Name), "the primary property"));
            Assert.Equal("English (United Kingdom)", Phone.Wait(() => Phone.Main(() => (language.SelectedItem as LanguageModel)?.DisplayName), "the language"));

            // The camera comes back empty (cancelled): nothing is kept, the page stays.
            phone.Answer("Take photo");
            phone.Tap("imgProfileSVG1");
            // Opening the choices again shows no delete option, so no photo was saved.
            Assert.DoesNotContain("Delete photo", phone.WaitForAlert("").Buttons);
            Assert.IsType<ProfilePage>(phone.Page);

            // A photo picked from the device's pictures is shown, and kept for the user.
            var picture = Path.Combine(phone.Home, "Pictures", "me.png");
            Directory.CreateDirectory(Path.GetDirectoryName(picture));
            // Only a small file is needed at this path; the test checks that the path is kept.
            File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            phone.Answer("Choose photo");
            phone.Tap("imgProfileSVG1");
            Phone.Wait(() => Phone.Main(() => phone.Find<View>("imgProfile1").IsVisible), "the picked photo");
            Assert.Equal(picture, Phone.Main(() => Models.Shared.Instance.User.ProfilePhotoPath));

            // Left and started again, the app still shows it.
            var restarted = Phone.Start(server.Url, home: phone.Home);
            restarted.LogIn("jane.doe", "Welcome#1");
            restarted.Tap("imgProfileSVG1");
            restarted.WaitFor<ProfilePage>();
            // The photo view shows in place of the placeholder image.
            Assert.True(Phone.Main(() => restarted.Find<View>("imgProfile1").IsVisible && !restarted.Find<View>("imgProfileSVG1").IsVisible));
            Assert.Equal(picture, Phone.Main(() => Models.Shared.Instance.User.ProfilePhotoPath));
        }

        [Fact]
        public void AFavouriteIsSavedAndShownAfterARestart()
        {
            using var server = new BookingServerProcess();
            var phone = OpenFavourites(Phone.Start(server.Url));
            phone.Type("searchResource", "Tham");
            // Waits for the first list with any items, then taps its first row.
            var list = Phone.Wait(() => Phone.Main(() => Phone.Descendants(phone.Page).OfType<ListView>().FirstOrDefault(l => l.ItemsSource?.Cast<object>().Any() == true)), "the resources found");
            Phone.Main(() => list.NotifyRowTapped(0, null));
            Phone.Wait(() => Favourites(phone).Contains("Thames"), "Thames among the favourites");
            // The organisation has a Floor 1 in London and in Manchester: each keeps its own id.
            phone.Select("areaList", a => ((Area)a).Name == "Floor 1");
            phone.Tap("confirmBooking");
            phone.WaitForAlert("Favourite settings saved.");

            // A second Phone started with the same Home stands in for reopening the app.
            var restarted = OpenFavourites(Phone.Start(server.Url, home: phone.Home));
            Phone.Wait(() => Favourites(restarted).Contains("Thames"), "Thames among the favourites after a restart");
            var area = restarted.Find<Picker>("areaList");
            // Compared by AreaId, since the two areas have the same name.
            Phone.Wait(() => Phone.Main(() => (area.SelectedItem as Area)?.AreaId == "a1000000-0000-4000-8000-000000000001"), "London's Floor 1 as the default area");
        }

        [Fact]
        public void StatusesSetForADayAndForSeveralDaysAreShownAfterReopening()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            phone.Tap("imgProfileSVG1");
            phone.WaitFor<ProfilePage>();
            phone.Tap("UpdateStatusFrame");
            phone.WaitFor<StatusDetails>();
            var today = DateTime.Today;

            // Tapping today's day opens the status popup; the colour is what the test ties to
            // working from home.
            phone.Tap(Day(phone, today));
            phone.WaitFor<SetStatusPopup>();
            phone.Tap(StatusChoice(phone, "Working from home"));
            Phone.Wait(() => StatusColour(phone, today) == Color.FromHex("#1565c0"), "today working from home");

            phone.Tap(phone.Find<View>("MultiDateControl"));
            phone.WaitFor<SetStatusPopup>();
            var from = phone.Find<DatePicker>("FromDate1");
            var to = phone.Find<DatePicker>("EndDate1");
            // The span runs from tomorrow to three days ahead, inclusive.
            Phone.Main(() => from.Date = today.AddDays(1));
            Phone.Main(() => to.Date = today.AddDays(3));
            phone.Tap(StatusChoice(phone, "Travelling"));
            phone.WaitFor<MultiDaySummaryPopup>();
            Assert.Contains(Phone.Main(() => Phone.Descendants(phone.Page).OfType<Label>().Select(l => l.FormattedText?.ToString() ?? "").ToList()), t => t.Contains("Travelling"));
            // The summary popup holds a single button, which closes it.
            phone.Tap(Phone.Main(() => Phone.Descendants(phone.Page).OfType<Button>().Single()));
            phone.WaitFor<StatusDetails>();

            // The close image leads back to the profile page, and reopening the status page
            // reloads what was saved.
            phone.Tap(Phone.Main(() => Phone.Descendants(phone.Page).OfType<Image>().First(i => (i.Source as FileImageSource)?.File == "navigationcross.png")));
            phone.WaitFor<ProfilePage>();
            phone.Tap("UpdateStatusFrame");
            phone.WaitFor<StatusDetails>();
            Phone.Wait(() => StatusColour(phone, today) == Color.FromHex("#1565c0"), "today working from home after reopening");
            for (int i = 1; i <= 3; i++)
            {
                var day = today.AddDays(i);
                // A Monday begins the next week shown, so the week view is moved on before that
                // day is found.
                if (day.DayOfWeek == DayOfWeek.Monday)
                    phone.Tap(phone.Find<View>("RightArrowButton1"));
                Phone.Wait(() => StatusColour(phone, day) == Color.FromHex("#f9a825"), $"{day:d} travelling after reopening");
            }
        }

        [Fact]
        public void AnExceptionNoOneObservedIsReportedToTheServer()
        {
            using var server = new BookingServerProcess();
            Phone.Start(server.Url).LogIn("jane.doe", "Welcome#1");
            // The task is made in a method that is never inlined, so no reference to it is left
            // here and the collection can finalize it; finalizing a faulted task whose exception
            // nobody read raises TaskScheduler.UnobservedTaskException.
            FaultABackgroundTask();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Passes once the server prints a report with the event name and the exception's
            // message.
            server.WaitForOutput("Exception report: .*UnobservedTaskException.*the background work failed");
        }

        /// <summary>Work started in the background that fails while nobody waits for it.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void FaultABackgroundTask()
        {
            var task = Task.Run(() => throw new InvalidOperationException("the background work failed"));
            // IsCompleted does not throw, so the failure stays unobserved.
            Phone.Wait(() => task.IsCompleted, "the background work");
        }

        private static View Day(Phone phone, DateTime date)
        {
            phone.WaitFor<StatusDetails>();
            var week = phone.Find<StackLayout>("weeklist");
            // Matches the day by the exact CurrentDate of the item bound to it.
            return Phone.Wait(() => Phone.Main(() => week.Children.FirstOrDefault(d => (d.BindingContext as UserWeeklyAvailabilityModel)?.CurrentDate == date)), "the day " + date);
        }

        private static Color StatusColour(Phone phone, DateTime date)
        {
            var day = Day(phone, date);
            // Each day holds a single Frame, and its background shows the status; Single() throws
            // if there are none or several.
            return Phone.Main(() => Phone.Descendants(day).OfType<Frame>().Single().BackgroundColor);
        }

        private static View StatusChoice(Phone phone, string status)
        {
            var statuses = phone.Find<StackLayout>("weeklist");
            // Looks up the status by StatusName among the children of the "weeklist" layout on the
            // page shown.
            return Phone.Wait(() => Phone.Main(() => statuses.Children.FirstOrDefault(s => (s.BindingContext as StatusModel)?.StatusName == status)), "the status " + status);
        }

        /// <summary>
        /// Logs in and goes through the profile page to favourites, then returns the same phone so
        /// calls can chain.
        /// </summary>
        private static Phone OpenFavourites(Phone phone)
        {
            phone.LogIn("jane.doe", "Welcome#1");
            phone.Tap("imgProfileSVG1");
            phone.WaitFor<ProfilePage>();
            phone.Tap("FavouritesFrame");
            phone.WaitFor<FavouritesView>();
            return phone;
        }

        private static string[] Favourites(Phone phone)
        {
            var favourites = phone.Find<StackLayout>("DynamicExpanderLayout");
            // Returns the text of every label under the favourites layout, so Contains checks by
            // resource name.
            return Phone.Main(() => Phone.Descendants(favourites).OfType<Label>().Select(l => l.Text).ToArray());
        }

    }

}
