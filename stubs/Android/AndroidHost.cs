// Stands in for the part of Android and of Xamarin.Forms.Platform.Android that runs an app: starts an
// activity on the main thread (Launch: the one the app marks as its main launcher), gives
// Xamarin.Forms its platform services (Forms.Init), answers and records alerts, provides modal
// navigation, drives the page lifecycle (Appearing/Disappearing) as a device's renderers would,
// creates the renderers of the pages it shows (Platform) and pauses the activity the user leaves.
// Nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Activity = global::Android.App.Activity;

namespace Xamarin.Forms.Platform.Android
{
    public static class AndroidHost
    {
        private static readonly object subscriber = new object();
        private static readonly List<Alert> alerts = new List<Alert>();
        private static readonly ConcurrentQueue<object> answers = new ConcurrentQueue<object>();
        private static readonly List<Page> modals = new List<Page>();
        private static readonly HashSet<Page> watched = new HashSet<Page>();
        private static List<Page> visible = new List<Page>();
        private static Application application;

        /// <summary>The app's storage folder: ELBEREN_HOME, else ELBEREN under the local application data folder.</summary>
        internal static string Home => Environment.GetEnvironmentVariable("ELBEREN_HOME") is string home && home.Length > 0
            ? home
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ELBEREN");

        /// <summary>Starts the activity as Android does: creates it on the main thread, then OnCreate(null) and OnResume().</summary>
        public static T StartActivity<T>() where T : Activity, new() => MainLoop.Current.Invoke(() =>
        {
            var activity = new T();
            activity.OnCreate(null);
            activity.OnResume();
            return activity;
        });

        /// <summary>The user leaves the activity: Android pauses it (OnPause) on the main thread.</summary>
        public static void Pause(Activity activity) => MainLoop.Current.Invoke(() =>
        {
            activity.OnPause();
            return true;
        });

        /// <summary>
        /// Launches the app as Android does from its manifest: starts (StartActivity) the activity the
        /// assembly marks as its main launcher, [Activity(MainLauncher = true)].
        /// </summary>
        public static Activity Launch(Assembly app)
        {
            var main = app.GetTypes().Single(t => t.GetCustomAttribute<global::Android.App.ActivityAttribute>()?.MainLauncher == true);
            return (Activity)typeof(AndroidHost).GetMethod(nameof(StartActivity)).MakeGenericMethod(main).Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        /// <summary>The page now shown: the top popup or modal page, else MainPage's current page.</summary>
        public static Page ShownPage => MainLoop.Current.Invoke(() => Popups().LastOrDefault() ?? Current(modals.LastOrDefault() ?? application?.MainPage));

        /// <summary>Every alert, action sheet and prompt shown so far, with the answer given.</summary>
        public static IReadOnlyList<Alert> Alerts
        {
            get
            {
                lock (alerts)
                {
                    return alerts.ToList();
                }
            }
        }

        /// <summary>
        /// Queues the answer to the next alert (true/false), action sheet (the button) or prompt (the text;
        /// null cancels). Without one, an alert is accepted, an action sheet gets its first button and a
        /// prompt its initial value.
        /// </summary>
        public static void QueueAnswer(object answer) => answers.Enqueue(answer);

        internal static void Init()
        {
            Device.PlatformServices = new PlatformServices();
            Device.Info = new HostDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertyStore());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });

            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) =>
                Show(a.Title, a.Message, new[] { a.Accept, a.Cancel }, a.Accept != null, answer => a.SetResult((bool)answer)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) =>
                Show(a.Title, null, new[] { a.Destruction }.Concat(a.Buttons).Append(a.Cancel), a.Buttons.FirstOrDefault() ?? a.Destruction ?? a.Cancel, answer => a.SetResult((string)answer)));
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, a) =>
                Show(a.Title, a.Message, new[] { a.Accept, a.Cancel }, a.InitialValue ?? string.Empty, answer => a.SetResult((string)answer)));
        }

        /// <summary>
        /// Loads the assemblies the app references, as Android preloads every assembly of the app, so that
        /// their [Dependency] and [ExportRenderer] attributes are found.
        /// </summary>
        internal static void LoadReferences(Assembly assembly, HashSet<string> seen)
        {
            foreach (var name in assembly.GetReferencedAssemblies())
            {
                if (seen.Add(name.Name) && !name.Name.StartsWith("System") && !name.Name.StartsWith("Microsoft") && name.Name != "netstandard")
                {
                    try
                    {
                        LoadReferences(Assembly.Load(name), seen);
                    }
                    catch (FileNotFoundException)
                    {
                        // Referenced but not shipped with the app.
                    }
                }
            }
        }

        /// <summary>Starts the app: its start, then its main page appears.</summary>
        internal static void Load(Application app)
        {
            application = app;
            modals.Clear();
            Application.SetCurrentApplication(app);
            app.NavigationProxy.Inner = new ModalNavigation();
            app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    // A new main page replaces the whole navigation, modal pages included.
                    modals.Clear();
                    Refresh();
                }
            };
            app.SendStart();
            Refresh();
        }

        private static void Show(string title, string message, IEnumerable<string> buttons, object byDefault, Action<object> setResult)
        {
            var alert = new Alert(title, message, buttons.Where(b => b != null).ToList(), answers.TryDequeue(out var answer) ? answer : byDefault);
            lock (alerts)
            {
                alerts.Add(alert);
            }
            // Answered later on the main thread, as a tap on the dialog would be.
            MainLoop.Current.Post(() => setResult(alert.Answer));
        }

        private static Page Current(Page page)
        {
            var inner = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
            return inner == null ? page : Current(inner);
        }

        /// <summary>Rg.Plugins.Popup's pages (PopupNavigation.Instance.PopupStack), when that library is loaded.</summary>
        private static IEnumerable<Page> Popups()
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("Rg.Plugins.Popup.Services.PopupNavigation")).FirstOrDefault(t => t != null);
            var navigation = type?.GetProperty("Instance")?.GetValue(null);
            var stack = navigation?.GetType().GetInterfaces().Append(navigation.GetType()).Select(t => t.GetProperty("PopupStack")).FirstOrDefault(p => p != null);
            return stack?.GetValue(navigation) as IEnumerable<Page> ?? Enumerable.Empty<Page>();
        }

        /// <summary>
        /// The pages shown now (the top modal page or the main page, and inside each container its current
        /// page, a flyout page's flyout and detail) are compared with those shown before: the pages hidden
        /// get SendDisappearing, the pages shown their renderers (Platform) and SendAppearing. A shown page
        /// has a renderer (IsPlatformEnabled) until it leaves the navigation.
        /// </summary>
        private static void Refresh()
        {
            var now = new List<Page>();
            AddShown(modals.LastOrDefault() ?? application?.MainPage, now);
            foreach (var page in visible.Where(p => !now.Contains(p)).Reverse())
            {
                page.SendDisappearing();
                page.IsPlatformEnabled = IsInNavigation(page);
            }
            foreach (var page in now.Where(p => !visible.Contains(p)))
            {
                page.IsPlatformEnabled = true;
                Platform.CreateRendererWithContext(page, Forms.Context);
                page.SendAppearing();
            }
            visible = now;
        }

        private static void AddShown(Page page, List<Page> shown)
        {
            if (page == null)
            {
                return;
            }
            shown.Add(page);
            if (watched.Add(page))
            {
                page.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName is "CurrentPage" or "Detail" or "Flyout" or "Master")
                    {
                        Refresh();
                    }
                };
            }
            if (page is FlyoutPage flyout)
            {
                AddShown(flyout.Flyout, shown);
                AddShown(flyout.Detail, shown);
            }
            else
            {
                AddShown((page as IPageContainer<Page>)?.CurrentPage, shown);
            }
        }

        private static bool IsInNavigation(Page page)
        {
            while (page.Parent is Page parent)
            {
                page = parent;
            }
            return page == application?.MainPage || modals.Contains(page);
        }

        public sealed class Alert
        {
            internal Alert(string title, string message, IReadOnlyList<string> buttons, object answer)
            {
                Title = title;
                Message = message;
                Buttons = buttons;
                Answer = answer;
            }

            public string Title { get; }
            public string Message { get; }
            public IReadOnlyList<string> Buttons { get; }

            /// <summary>true/false for an alert, the button's text for an action sheet, the text for a prompt.</summary>
            public object Answer { get; }
        }

        /// <summary>The modal navigation that the Android platform gives the app; pushing outside a NavigationPage is not supported there.</summary>
        private sealed class ModalNavigation : INavigation
        {
            public IReadOnlyList<Page> ModalStack => modals.ToList();
            public IReadOnlyList<Page> NavigationStack => new List<Page>();

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            public Task PushModalAsync(Page page, bool animated)
            {
                modals.Add(page);
                Refresh();
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                var page = modals[modals.Count - 1];
                modals.RemoveAt(modals.Count - 1);
                Refresh();
                return Task.FromResult(page);
            }

            public Task PushAsync(Page page) => throw NotSupported();

            public Task PushAsync(Page page, bool animated) => throw NotSupported();

            public Task<Page> PopAsync() => throw NotSupported();

            public Task<Page> PopAsync(bool animated) => throw NotSupported();

            public Task PopToRootAsync() => throw NotSupported();

            public Task PopToRootAsync(bool animated) => throw NotSupported();

            public void InsertPageBefore(Page page, Page before) => throw NotSupported();

            public void RemovePage(Page page) => throw NotSupported();

            private static Exception NotSupported() => new InvalidOperationException("This navigation is not supported globally on Android, please use a NavigationPage.");
        }
    }
}
