/*
 * Drives the login page against a fresh booking server per test. A refused password leaves the
 * login page with an error shown. Remember-me keeps the user name across a restart that reuses the
 * same Home folder. A user whose role the server does not know gets no administration menu.
 */
using ELBEREN.Views;
using Xamarin.Forms;
using Xunit;

namespace ELBEREN.Tests.Jobs
{
    [Collection("app")]
    public class LoginTests
    {
        [Fact]
        public void WrongPasswordIsRefusedThenTheUserLogsInAndIsRemembered()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.WaitFor<Login>();
            phone.Type("userName", "jane.doe");
            phone.Type("password", "wrong");
            phone.Tap("Submit");
            // Phone.Wait counts any non-null string as found, so this waits only until the error
            // label has text; its wording is not checked.
            Phone.Wait(() => Phone.Main(() => phone.Find<Label>("lblErrorMessage").Text), "the error message");
            Assert.IsType<Login>(phone.Page);

            phone.Tap("rememberme");
            phone.LogIn("jane.doe", "Welcome#1");

            // Passing the old phone's Home and no server URL restarts the app on the settings
            // stored by the first run.
            var restarted = Phone.Start(home: phone.Home);
            restarted.WaitFor<Login>();
            Assert.Equal("jane.doe", Phone.Main(() => restarted.Find<Entry>("userName").Text));
        }

        [Fact]
        public void AUserWhoseRoleTheServerDoesNotKnowGetsNoAdministration()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("lee.chen", "Welcome#1");
            Assert.False(Phone.Main(() => phone.Find<StackLayout>("humburgerStack").IsVisible));
        }
    }
}
