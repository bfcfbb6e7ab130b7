// Stands in for Android.Content (Context, intents, broadcast receivers, the restrictions service),
// Android.Content.PM (the installed package) and Android.Content.Res (resources, configuration).
// The installed package is read from the AndroidManifest.xml beside the app; managed restrictions
// come from the MDM_APIURL / MDM_COMPANYKEY environment variables, as a device-management console
// would give them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string RestrictionsService = "restrictions";
        private static readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();

        public string PackageName => PackageManager.Installed.PackageName;
        public PackageManager PackageManager { get; } = new PackageManager();
        public Resources Resources => Resources.App;
        public AssetManager Assets { get; } = new AssetManager();
        public Context ApplicationContext => Android.App.Application.Context;

        /// <summary>
        /// In this stub the configuration is ignored and the new context shares the app's
        /// Resources, so an overridden FontScale never shows, whereas Android's returned context
        /// reflects it.
        /// </summary>
        public Context CreateConfigurationContext(Configuration overrideConfiguration) => new Context();

        /// <summary>
        /// In this stub only the restrictions service exists, as a new manager on each call, and
        /// any other name gives null, whereas Android returns its other system services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == RestrictionsService ? new RestrictionsManager() : null;

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
            {
                receivers.Add((this, receiver, filter));
            }
            return null;
        }

        /// <summary>Delivers the intent on the main thread to each kept receiver whose filter names its action.</summary>
        public void SendBroadcast(Intent intent)
        {
            lock (receivers)
            {
                foreach (var (context, receiver, filter) in receivers)
                {
                    if (filter.HasAction(intent.Action))
                    {
                        Xamarin.Forms.Platform.Android.MainLoop.Current.Post(() => receiver.OnReceive(context, intent));
                    }
                }
            }
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionApplicationRestrictionsChanged = "android.intent.action.APPLICATION_RESTRICTIONS_CHANGED";

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly string action;

        public IntentFilter(string action)
        {
            this.action = action;
        }

        /// <summary>
        /// A filter holds only the one action it was built with, and matching checks nothing else.
        /// </summary>
        public bool HasAction(string action) => this.action == action;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class RestrictionsManager : Java.Lang.Object
    {
        /// <summary>The managed configuration: MDM_APIURL and MDM_COMPANYKEY, each only when set.</summary>
        public Bundle ApplicationRestrictions
        {
            get
            {
                var bundle = new Bundle();
                foreach (var key in new[] { "MDM_APIURL", "MDM_COMPANYKEY" })
                {
                    var value = Environment.GetEnvironmentVariable(key);
                    if (value != null)
                    {
                        bundle.PutString(key, value);
                    }
                }
                return bundle;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple,
        SingleTop,
        SingleTask,
        SingleInstance
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageInfo Installed = ReadManifest();

        /// <summary>
        /// Both arguments are ignored, so any package name gives this app's info, whereas Android
        /// throws NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) => Installed;

        private static PackageInfo ReadManifest()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            if (!File.Exists(path))
            {
                // With no manifest, fixed values are used: package app, version 1.0, code 1.
                return new PackageInfo { PackageName = "app", VersionName = "1.0", VersionCode = 1 };
            }
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = XDocument.Load(path).Root;
            return new PackageInfo
            {
                PackageName = (string)manifest.Attribute("package"),
                VersionName = (string)manifest.Attribute(android + "versionName"),
                VersionCode = (int?)manifest.Attribute(android + "versionCode") ?? 1
            };
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
    }

    public class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1;
    }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new Resources();

        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { Density = 3, ScaledDensity = 3 };

        /// <summary>Looks the name up in the app's Resource designer class; other packages' resources give 0.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            // defPackage is ignored, and a type that carries a package prefix, as in
            // android:drawable/x, gives 0 here instead of the platform's resource.
            if (string.IsNullOrEmpty(defType) || defType.Contains(':'))
            {
                return 0;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Android.Runtime.ResourceDesignerAttribute designer in assembly.GetCustomAttributes(typeof(Android.Runtime.ResourceDesignerAttribute), false))
                {
                    var field = assembly.GetType(designer.FullName + "+" + char.ToUpperInvariant(defType[0]) + defType.Substring(1))?.GetField(name);
                    if (designer.IsApplication && field != null)
                    {
                        return (int)field.GetValue(null);
                    }
                }
            }
            return 0;
        }
    }
}
