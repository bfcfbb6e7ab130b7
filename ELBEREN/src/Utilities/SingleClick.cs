/*
 * Wraps a click handler so that rapid repeated taps run it once: the handler fires only while no
 * click is pending, and each click schedules the pending flag to clear after about 800 ms.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ELBEREN.Utilities
{
    public class SingleClick
    {
        private bool hasClicked;

        Action<object, EventArgs> _setClick;
        public SingleClick(Action<object, EventArgs> setClick)
        {
            _setClick = setClick;
        }

        public void Click(object s, EventArgs e)
        {
            if (!hasClicked)
            {
                _setClick.Invoke(s, e);
                hasClicked = true;
            }

            // Reset runs on ignored clicks too, so each click starts its own timer and the
            // earliest one clears the flag; clicks at 0 and 700 ms both stop blocking at about 800
            // ms.
            Reset();
        }

        private async void Reset()
        {
            await Task.Delay(800);
            await Task.Run(() =>
            {
                hasClicked = false;
            });
        }
    }
}
