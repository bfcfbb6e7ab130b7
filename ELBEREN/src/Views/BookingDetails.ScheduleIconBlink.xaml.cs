using ELBEREN.Common;
using ELBEREN.DataModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    public partial class BookingDetails : ContentPage
    {
        private int blinkGeneration;
        private bool blinkHandlersAttached;

        private async void BlinkingTime()
        {
            int generation = ++blinkGeneration;
            if (!blinkHandlersAttached)
            {
                blinkHandlersAttached = true;
                Disappearing += (s, e) => blinkGeneration++;
                Appearing += (s, e) => BlinkingTime();
            }
            // The loop runs until the page disappears or a newer call takes over, and the
            // icons keep toggling for as long as this method runs.
            while (generation == blinkGeneration)
            {
                await Task.Delay(500);
                // Any color other than red turns red on the first tick, then alternates with
                // transparent every 500 ms.
                scheduleMtrlIcon.TextColor = scheduleMtrlIcon.TextColor == Color.Red ? Color.Transparent : Color.Red;
                PropertyscheduleMtrlIcon.TextColor = PropertyscheduleMtrlIcon.TextColor == Color.Red ? Color.Transparent : Color.Red;
            }
        }
    }
}
