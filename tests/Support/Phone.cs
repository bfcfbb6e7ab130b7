using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ELBEREN.Droid;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ELBEREN.Tests
{
    /// <summary>The tests that run the app: it has one main thread and one state per process.</summary>
    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection
    {
    }

    /// <summary>
    /// The app on the Android stand-in, started through MainActivity as Android starts it, and a user's
    /// hands on it: the page shown, its named elements, typing, taps, list rows and the alerts.
    /// </summary>
    public sealed class Phone
    {
        private static Android.App.Activity started;
        private readonly int alertsBefore;
        private readonly System.Collections.Generic.Dictionary<Element, DateTime> taps = new System.Collections.Generic.Dictionary<Element, DateTime>();

        private Phone(string home)
        {
            Home = home;
            alertsBefore = AndroidHost.Alerts.Count;
        }

        /// <summary>The folder of the app's stored settings; a later Start with it is a restart.</summary>
        public string Home { get; }

        /// <summary>
        /// Starts the app as the launcher does, with a new device (no stored settings) unless home is
        /// given, and the server address given by device management when mdmUrl is.
        /// </summary>
        public static Phone Start(string mdmUrl = null, string home = null, string companyKey = null)
        {
            // The user leaves the app started before.
            if (started != null)
                AndroidHost.Pause(started);
            home ??= Directory.CreateTempSubdirectory("elberen").FullName;
            Environment.SetEnvironmentVariable("ELBEREN_HOME", home);
            Environment.SetEnvironmentVariable("MDM_APIURL", mdmUrl);
            Environment.SetEnvironmentVariable("MDM_COMPANYKEY", companyKey);
            typeof(Models.Shared).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            if (Forms.IsInitialized)
                Main(() =>
                {
                    PopupNavigation.Instance.PopAllAsync(false);
                    // A new process holds no page of the app started before, but those pages are still
                    // subscribed to the app's messages here: only the host's own (alerts) stay.
                    var subscriptions = (System.Collections.IDictionary)typeof(MessagingCenter).GetField("_subscriptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MessagingCenter.Instance);
                    var hostSignals = new[] { Page.AlertSignalName, Page.ActionSheetSignalName, Page.PromptSignalName };
                    foreach (var stale in subscriptions.Keys.Cast<Tuple<string, Type, Type>>().Where(k => !hostSignals.Contains(k.Item1)).ToList())
                        subscriptions.Remove(stale);
                });
            started = AndroidHost.Launch(typeof(MainActivity).Assembly);
            return new Phone(home);
        }

        public Page Page => AndroidHost.ShownPage;

        /// <summary>Runs the action on the app's main thread and gives its result.</summary>
        public static T Main<T>(Func<T> action)
        {
            return Device.IsInvokeRequired ? Device.InvokeOnMainThreadAsync(action).GetAwaiter().GetResult() : action();
        }

        public static void Main(Action action)
        {
            Main(() =>
            {
                action();
                return true;
            });
        }

        /// <summary>
        /// Logs in on the login page as a user does, and goes through the introduction shown at the
        /// first login on a device, up to the booking options.
        /// </summary>
        public void LogIn(string user, string password)
        {
            WaitFor<Views.Login>();
            bool introductionDue = Main(() => !Application.Current.Properties.ContainsKey("IsProfileInstructionPopupAlreadyVisible"));
            Type("userName", user);
            Type("password", password);
            var submit = Find<Button>("Submit");
            Wait(() => Main(() => submit.IsVisible && submit.IsEnabled), "the login button");
            Tap(submit);
            if (introductionDue)
            {
                WaitFor<Views.ProfileDetailsInstructionPopup>();
                while (Main(() => Find<Button>("nextButton").IsVisible))
                    Tap("nextButton");
                Tap("finishButton");
            }
            WaitFor<Views.BookingOption>();
        }

        /// <summary>Waits until the page shown is a T, and gives it.</summary>
        public T WaitFor<T>() where T : Page
        {
            return Wait(() => Page as T, "page " + typeof(T).Name);
        }

        /// <summary>The element named so on the page shown (its XAML name or the field holding it).</summary>
        public T Find<T>(string name) where T : class
        {
            return Wait(() => Main(() => Named<T>(Page, name)), "element " + name);
        }

        public void Type(string name, string text)
        {
            var view = Find<InputView>(name);
            Main(() => view.Text = text);
        }

        /// <summary>Taps the named element: a button's click, else the tap recognizer on it or its parents.</summary>
        public void Tap(string name)
        {
            Tap(Find<Element>(name));
        }

        public void Tap(Element element)
        {
            // A person does not tap the same thing twice within a second (SingleClick drops such taps).
            if (taps.TryGetValue(element, out var last))
                Thread.Sleep(Math.Max(0, 1000 - (int)(DateTime.UtcNow - last).TotalMilliseconds));
            taps[element] = DateTime.UtcNow;
            // Nor does a person tap what is disabled: they wait for it.
            Wait(() => Main(() => AndAround(element).All(view => view.IsEnabled)), "an enabled " + element);
            Main(() =>
            {
                switch (element)
                {
                    case Button button:
                        button.SendClicked();
                        return;
                    case ImageButton imageButton:
                        imageButton.SendClicked();
                        return;
                    case MenuItem item:
                        ((IMenuItemController)item).Activate();
                        return;
                }
                for (var view = element as View; view != null; view = view.Parent as View)
                {
                    var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (tap != null)
                    {
                        tap.SendTapped(view);
                        return;
                    }
                }
                throw new InvalidOperationException($"{element} cannot be tapped");
            });
        }

        /// <summary>Whether the named element is shown: it and the views around it are visible.</summary>
        public bool Shows(string name)
        {
            var element = Find<VisualElement>(name);
            return Main(() => AndAround(element).All(view => view.IsVisible));
        }

        /// <summary>The element, if it is a view, and the views around it.</summary>
        private static System.Collections.Generic.IEnumerable<VisualElement> AndAround(Element element)
        {
            for (var view = element as VisualElement; view != null; view = view.Parent as VisualElement)
                yield return view;
        }

        /// <summary>
        /// Taps the first row of the named list (grouped or not) whose item matches, a second after
        /// the last tap at the earliest, as a person would (some lists drop a quicker tap).
        /// </summary>
        public void TapRow<TItem>(string list, Func<TItem, bool> match)
        {
            var listView = Find<ListView>(list);
            Thread.Sleep(Math.Max(0, 1000 - (int)(DateTime.UtcNow - taps.Values.DefaultIfEmpty().Max()).TotalMilliseconds));
            Wait(() => Main(() =>
            {
                var groups = listView.IsGroupingEnabled
                    ? listView.ItemsSource?.Cast<System.Collections.IEnumerable>().Select(g => g.Cast<object>().ToList()).ToList()
                    : new[] { listView.ItemsSource?.Cast<object>().ToList() }.Where(g => g != null).ToList();
                var group = groups?.FindIndex(g => g.Any(i => i is TItem item && match(item))) ?? -1;
                if (group < 0)
                    return false;
                var index = groups[group].FindIndex(i => i is TItem item && match(item));
                if (listView.IsGroupingEnabled)
                    listView.NotifyRowTapped(group, index, null);
                else
                    listView.NotifyRowTapped(index, null);
                taps[listView] = DateTime.UtcNow;
                return true;
            }), "a row of " + list);
        }

        /// <summary>The element and everything inside it.</summary>
        public static System.Collections.Generic.IEnumerable<Element> Descendants(Element root)
        {
            return new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Descendants));
        }

        public void Select(string picker, Func<object, bool> match)
        {
            var view = Find<Picker>(picker);
            Wait(() => Main(() =>
            {
                var items = (view.ItemsSource?.Cast<object>() ?? view.Items).ToList();
                var index = items.FindIndex(i => match(i));
                if (index >= 0)
                    view.SelectedIndex = index;
                return index >= 0;
            }), "an item of " + picker);
        }

        /// <summary>Answers the next alert, action sheet or prompt (true/false, a button's text, a text).</summary>
        public void Answer(object answer)
        {
            AndroidHost.QueueAnswer(answer);
        }

        /// <summary>The first alert since the start whose title or message holds the text.</summary>
        public AndroidHost.Alert WaitForAlert(string text)
        {
            return Wait(() => AndroidHost.Alerts.Skip(alertsBefore).FirstOrDefault(a => (a.Title + "\n" + a.Message).Contains(text)), "alert " + text);
        }

        public static T Wait<T>(Func<T> found, string what, int seconds = 30)
        {
            for (var deadline = DateTime.UtcNow.AddSeconds(seconds); ; Thread.Sleep(50))
            {
                var result = found();
                if (result is bool ok ? ok : result != null)
                    return result;
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException($"waited for {what}; the page shown is {AndroidHost.ShownPage?.GetType().Name}");
            }
        }

        private static T Named<T>(Element page, string name) where T : class
        {
            if (page == null)
                return null;
            if (page.FindByName(name) is T named)
                return named;
            for (var type = page.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field?.GetValue(page) is T held)
                    return held;
            }
            return null;
        }
    }
}
