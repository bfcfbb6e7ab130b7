// Stands in for Plugin.CurrentActivity: holds the activity the app sets as its current one.
using Android.App;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Activity Activity { get; set; }
    }
}
