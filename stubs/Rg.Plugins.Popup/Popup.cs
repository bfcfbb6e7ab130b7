// Stands in for Rg.Plugins.Popup's Android start-up (Popup.Init): the popup stack here needs no
// platform, so there is nothing to set up.
using Android.Content;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Context context)
        {
        }
    }
}
