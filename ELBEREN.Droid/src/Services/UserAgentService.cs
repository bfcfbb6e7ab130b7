/*
 * SetUserAgent creates a WebView on the application context, reads its default user-agent string
 * and assigns that same text back to the view's settings.
 */
using Android.Webkit;
using Xamarin.Forms;
using ELBEREN.Contracts;
using ELBEREN.Droid.Services;
[assembly: Dependency(typeof(UserAgentService))]
namespace ELBEREN.Droid.Services
{
    public class UserAgentService : IUserAgentService
    {
        public void SetUserAgent(){
            var _webView = new Android.Webkit.WebView(Android.App.Application.Context);
            var _settings = _webView.Settings;
            var userAgent = _settings.UserAgentString;
            var result = $"{userAgent}";
            _settings.UserAgentString = result; 
        }
    }
}
