/*
 * Starts the app: loads XAML resources, applies the Default theme, registers ApiHelper as
 * IApiHelper in a Unity container behind the common service locator, then chooses the first page.
 */
using ELBEREN.Services;
using ELBEREN.Themes;
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.Views;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TimeZoneConverter;
using CommonServiceLocator;
using Unity;
using Unity.ServiceLocation;
using Xamarin.Essentials;

namespace ELBEREN
{
    public partial class App : Application
    {
        public App()
        {

        }
        public App(bool isJailBrokenOrSimulator)
        {
            InitializeComponent();
            ThemeManager.ApplyTheme("Default");            
            var container = new UnityContainer();
            container.RegisterType<IApiHelper, ApiHelper>();
            var locator = new UnityServiceLocator(container);
            // Set before any page is created, so pages built below can resolve services through
            // ServiceLocator.
            ServiceLocator.SetLocatorProvider(() => locator);

            // On iOS with the flag set, the security page wins whatever URL is stored; otherwise a
            // saved API URL picks landing over URL entry.
            if (DeviceInfo.Platform == DevicePlatform.iOS & isJailBrokenOrSimulator)
            {
                MainPage = new DeviceSecurityCheck();
            }
            else if(!string.IsNullOrWhiteSpace(Shared.Instance.ApiUrl))
            {
                MainPage = new SetDefaultLandingPage();
            }
            else
            {
                MainPage = new UpdateApiUrl();
            }           
        }
    }
}
