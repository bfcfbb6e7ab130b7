// Stands in for Xamarin.Forms.Platform.Android's Forms (Init, SetFlags, Context), its
// ExportRendererAttribute (Xamarin.Forms.Core 5.0.0.2662 has none) and FormsAppCompatActivity,
// which sends the application it loaded to sleep when it is paused.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        /// <summary>Gives Xamarin.Forms the host's platform services; the later calls only change the context.</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (!IsInitialized)
            {
                AndroidHost.LoadReferences(activity.GetType().Assembly, new HashSet<string>());
                AndroidHost.Init();
                IsInitialized = true;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application application;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>Starts the app as the platform does: the application's start, then its main page appears.</summary>
        protected void LoadApplication(Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }
            this.application = application;
            AndroidHost.Load(application);
        }

        /// <summary>The user has left: the application sleeps, which saves its Properties.</summary>
        protected internal override void OnPause()
        {
            base.OnPause();
            application?.SendSleep();
        }
    }
}
