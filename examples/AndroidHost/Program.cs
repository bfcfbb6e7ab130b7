// Plays Android's part for the app, and no more: launches the head's main launcher activity
// (MainActivity) through the Android stand-in, which runs its OnCreate and OnResume, then prints the
// page shown (type name and title) whenever it changes, until stopped (Ctrl+C, which pauses the
// activity first) or the app finishes.
// The server address comes the way the app takes it: the MDM restriction MDM_APIURL (an environment
// variable) or the UpdateApiUrl page.
using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ELBEREN.Examples
{
    public static class Program
    {
        public static void Main()
        {
            var activity = AndroidHost.Launch(typeof(ELBEREN.Droid.MainActivity).Assembly);
            // Ctrl+C: the user leaves the app, which Android pauses before it ends.
            Console.CancelKeyPress += (sender, e) => AndroidHost.Pause(activity);
            Page shown = null;
            string title = null;
            while (!activity.IsFinishing)
            {
                var page = AndroidHost.ShownPage;
                if (page != null && (page != shown || page.Title != title))
                {
                    shown = page;
                    title = page.Title;
                    Console.WriteLine($"{page.GetType().Name}: {title}");
                }
                Thread.Sleep(200);
            }
        }
    }
}
