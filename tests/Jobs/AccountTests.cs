/*
 * Drives the app's account journeys through Phone against booking server processes: setting the
 * API address by typing or by QR scan, connection failure and mobile settings, SAML sign-in,
 * password reset, registration, logging out and session expiry. Each test starts its own server
 * and disposes it at the end. Server settings go to the constructor as name/value pairs, and the
 * keys the server sends out are read from its output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using Shared = ELBEREN.Models.Shared;
using ELBEREN.Utilities;
using ELBEREN.Views;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace ELBEREN.Tests.Jobs
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these never overlap HeadTests,
    /// which also uses Application.Current.
    /// </summary>
    [Collection("app")]
    public class AccountTests
    {
        [Fact]
        public void NewDeviceRefusesABadAddressThenKeepsTheTypedServer()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start();
            phone.WaitFor<UpdateApiUrl>();
            phone.Type("URLPath", "not an address");
            phone.Tap("Update");
            // An address that is not a URL is refused with an alert, and the page stays open for
            // another try.
            phone.WaitForAlert("The API URL is not valid.");

            phone.Type("URLPath", server.Url);
            phone.Tap("Update");
            // Accepting a valid address first warns that settings will be reset; LogIn then signs
            // in against that server.
            phone.WaitForAlert("Changing the API URL will reset the app settings.");
            phone.LogIn("jane.doe", "Welcome#1");

            // A fresh start on the same home goes straight to sign-in, which shows that the typed
            // server was kept.
            Phone.Start(home: phone.Home).LogIn("jane.doe", "Welcome#1");
        }

        [Fact]
        public void ScannedQrCodeGivesTheAddressAndCompanyKey()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start();
            phone.WaitFor<UpdateApiUrl>();
            phone.Tap("ScanQRCode");
            // LastOrDefault gives null until a scanner view is in cameraSection, so the wait lasts
            // until the tap has added one.
            var camera = Phone.Wait(() => Phone.Main(() => phone.Find<Grid>("cameraSection").Children.OfType<ZXingScannerView>().LastOrDefault()), "the scanner");
            // The QR text is the address and the company key joined by a comma, as in
            // <address>,ELB-DEMO-7F3K2Q9D, and the page must split it into URLPath and CompKey.
            camera.Scan(server.Url + ",ELB-DEMO-7F3K2Q9D", ZXing.BarcodeFormat.QR_CODE);

            Phone.Wait(() => Phone.Main(() => phone.Find<Editor>("URLPath").Text == server.Url && phone.Find<StackLayout>("UpdateApiLayout").IsVisible), "the scanned address");
            Assert.Equal("ELB-DEMO-7F3K2Q9D", Phone.Main(() => phone.Find<Editor>("CompKey").Text));
            phone.Tap("Update");
            phone.LogIn("jane.doe", "Welcome#1");
            // After sign-in, the scanned key is the shared company key.
            Assert.Equal("ELB-DEMO-7F3K2Q9D", Shared.Instance.CompanyKey);
        }

        [Fact]
        public void LandingShowsAnUnreachableServerThenLoadsTheMobileSettings()
        {
            string gone;
            // The server is disposed straight away, leaving an address that nothing answers, so
            // the landing page must fail to connect.
            using (var stopped = new BookingServerProcess())
                gone = stopped.Url;
            var phone = Phone.Start(gone);
            phone.WaitFor<SetDefaultLandingPage>();
            Phone.Wait(() => Phone.Main(() => phone.Find<Button>("retryBtn").IsVisible && phone.Find<Label>("alertmsgText").Text == "Unable to connect to the server. Please check the API URL."), "the connection failure");

            // The mobile settings are a dark red theme colour and desk booking turned off.
            using var server = new BookingServerProcess(("MobileGlobal_DefaultThemeColour", "#8b0000"), ("MobileGlobal_EnableDeskBooking", "False"));
            phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            // Waits for the desk tile to hide, then checks that the room tile stays and that the
            // colour reaches both the page grid and the Navbarcolor resource.
            Phone.Wait(() => Phone.Main(() => !phone.Find<Frame>("frmBookDesk").IsVisible), "the desk tile hidden");
            Phone.Main(() =>
            {
                Assert.True(phone.Find<Frame>("frmBookRoom").IsVisible);
                Assert.Equal(Color.FromHex("#8b0000"), phone.Find<Grid>("subgrid").BackgroundColor);
                Assert.Equal(Color.FromHex("#8b0000"), Application.Current.Resources["Navbarcolor"]);
            });
        }

        [Fact]
        public void SamlSignInCallbackTakesTheUserHome()
        {
            using var server = new BookingServerProcess(("Mobile_EnableSAMLSSO", "True"));
            var phone = Phone.Start(server.Url);
            // With SAML SSO on, the app opens the SAML page, whose web view must start at the
            // server's /saml/login.
            var webView = phone.WaitFor<SAML2Authentication>().FindByName<WebView>("Webview");
            var page = Phone.Main(() => ((UrlWebViewSource)webView.Source).Url);
            Assert.Equal(server.Url + "/saml/login", page);

            // The web view's browser posts the sign-in form; the server sends it on to the callback.
            using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            // Redirects are not followed, so the 302 answer stays visible and its Location gives
            // the callback address.
            var answer = browser.PostAsync(page, new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "jane.doe", ["password"] = "Welcome#1" })).Result;
            Assert.Equal(HttpStatusCode.Redirect, answer.StatusCode);
            var callback = answer.Headers.Location.ToString();
            Phone.Main(() =>
            {
                // The web view gets its navigation events by hand, as a renderer would raise them,
                // so the page sees the callback.
                IWebViewController controller = webView;
                controller.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, webView.Source, callback));
                controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, webView.Source, callback, WebNavigationResult.Success));
            });

            // A first sign-in on a device shows the introduction before home.
            FinishIntroduction(phone);
            var home = phone.WaitFor<BookingOption>();
            Assert.Equal("Jane Doe", Phone.Main(() => ((ViewModels.BookingOptionViewModel)home.BindingContext).DisplayName));
        }

        [Fact]
        public void ForgottenPasswordIsResetWithTheEmailedKey()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.WaitFor<Login>();
            phone.Tap("lblForgotPassword");
            phone.WaitFor<ForgotPassword>();
            phone.Type("emailId", "jane.doe@elberen.example");
            phone.Type("username", "jane.doe");
            phone.Tap("forgotPassCode");
            // The reset key is taken from the server's output line for this address; group 1 is
            // the word after "password reset key".
            var key = server.WaitForOutput("jane.doe@elberen.example: password reset key (\\w+)").Groups[1].Value;
            Phone.Wait(() => Phone.Main(() => phone.Find<StackLayout>("ResetPasswordView").IsVisible), "the reset form");

            phone.Type("otp", key);
            phone.Type("resetpassword", "Renewed#2025");
            phone.Type("resetConfirmpassword", "Renewed#2025");
            phone.Tap("resetLogin");
            phone.WaitForAlert("Password reset successful.");
            phone.WaitFor<Login>();
            phone.Type("userName", "jane.doe");
            phone.Type("password", "Welcome#1");
            phone.Tap("Submit");
            // The old password must now be refused: the login page shows an error and stays
            // current.
            Phone.Wait(() => Phone.Main(() => !string.IsNullOrEmpty(phone.Find<Label>("lblErrorMessage").Text)), "the old password refused");
            Assert.IsType<Login>(phone.Page);
            phone.LogIn("jane.doe", "Renewed#2025");
        }

        [Fact]
        public void NewUserRegistersAPasswordAndVerifiesTheEmail()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.WaitFor<Login>();
            phone.Tap("lblRegisterPassword");
            phone.WaitFor<RegisterPassword>();
            phone.Type("emailId", "sam.new@elberen.example");
            phone.Type("password", "First#2025");
            phone.Type("confirmPassword", "First#2025");
            phone.Tap("Submit");
            phone.WaitForAlert("A verification key has been sent to sam.new@elberen.example.");
            var key = server.WaitForOutput("sam.new@elberen.example: verification key (\\w+)").Groups[1].Value;

            phone.WaitFor<VerifyEmail>();
            phone.Type("VerificationKey", key);
            phone.Tap("Submit");
            phone.WaitForAlert("the password is registered");
            phone.LogIn("sam.new", "First#2025");
        }

        [Fact]
        public void UsersLogOutFromHomeAndAnIdleSessionExpires()
        {
            using var server = new BookingServerProcess();
            var phone = Phone.Start(server.Url);
            phone.LogIn("jane.doe", "Welcome#1");
            // The home page's logout control is the image whose file source is logout.png; a
            // second user then signs in.
            phone.Tap(Phone.Main(() => Phone.Descendants(phone.Page).OfType<Image>().First(i => (i.Source as FileImageSource)?.File == "logout.png")));
            phone.LogIn("admin", "Admin#2024");
            var menu = Phone.Main(() => ((Home)Application.Current.MainPage).Master);
            phone.Tap(Phone.Main(() => menu.FindByName<StackLayout>("logout")));
            phone.WaitFor<Login>();

            var session = SessionManager.Instance;
            // SessionManager.Instance is shared by every test, so its timeout is saved here and
            // put back in finally.
            var timeout = session.Timeout;
            try
            {
                phone.LogIn("jane.doe", "Welcome#1");
                session.Timeout = TimeSpan.FromSeconds(2);
                var activity = CrossCurrentActivity.Current.Activity;
                // Touches come every 300 ms for 4 s, twice the 2 s timeout, which is roughly a
                // dozen calls; they keep the session alive, so the page is still home. Left idle
                // after that, the session expires.
                for (var touched = DateTime.UtcNow; DateTime.UtcNow - touched < TimeSpan.FromSeconds(4); Thread.Sleep(300))
                    Phone.Main(() => activity.OnUserInteraction());
                Assert.IsType<BookingOption>(phone.Page);
                phone.WaitForAlert("Your session has expired.");
                phone.WaitFor<Login>();
            }
            finally
            {
                session.Timeout = timeout;
            }
        }

        /// <summary>Goes through the introduction shown at the first sign-in on a device.</summary>
        private static void FinishIntroduction(Phone phone)
        {
            phone.WaitFor<ProfileDetailsInstructionPopup>();
            // The introduction can run over several pages: nextButton is tapped while it shows,
            // then finishButton closes it.
            while (Phone.Main(() => phone.Find<Button>("nextButton").IsVisible))
                phone.Tap("nextButton");
            phone.Tap("finishButton");
        }

    }
}
