using System;
using System.Threading;
using System.Threading.Tasks;
using ELBEREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ELBEREN.CustomRenderers;
using System.Diagnostics;
using _Debug = System.Diagnostics.Debug;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

namespace ELBEREN.Views
{
    public partial class ScanDetail : ContentPage
    {
        /// <summary>
        /// Fire-and-forget toggle: async void, so exceptions escape to the synchronization context
        /// rather than to the caller, and the loop runs only while the page is shown.
        /// </summary>
        CancellationTokenSource alarmCts;
        bool alarmStarted;

        async void start_alarm()
        { //swap colors every 500ms
            if (!alarmStarted)
            {
                alarmStarted = true;
                Disappearing += (s, e) => alarmCts?.Cancel();
                Appearing += (s, e) => start_alarm();
            }
            alarmCts?.Cancel();
            var cts = alarmCts = new CancellationTokenSource();
            while (!cts.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(500, cts.Token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                // Each icon toggles against its own current color, so two icons starting in
                // different colors blink out of phase.
                scheduleMtrlIcon.TextColor = scheduleMtrlIcon.TextColor == Color.Red ? Color.Transparent : Color.Red;
                PropertyscheduleMtrlIcon.TextColor = PropertyscheduleMtrlIcon.TextColor == Color.Red ? Color.Transparent : Color.Red;
            }
        }
    }

}
