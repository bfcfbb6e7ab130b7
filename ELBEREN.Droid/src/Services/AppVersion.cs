/*
 * Supplies app version data to shared code through DependencyService, with each call reading the
 * installed package's PackageInfo. GetVersion and GetVersionName both return the version name, and
 * GetBuild returns the version code as text.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using ELBEREN.Contracts;
using Xamarin.Forms;

[assembly: Dependency(typeof(ELBEREN.Droid.Services.AppVersion))]
namespace ELBEREN.Droid.Services
{
    public class AppVersion : IAppVersion
    {
        public string GetVersion()
        {
            var context = Android.App.Application.Context;
            // Flags 0 requests no package details beyond the basic fields.
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            
        }

        public string GetBuild()
        {
            var context = Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode.ToString();

        }
        public string GetVersionName()
        {
            var context = Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;

        }
    }
}
