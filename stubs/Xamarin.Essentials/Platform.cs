// Stands in for Xamarin.Essentials' Android start-up (Platform.Init): the members of this stand-in
// read nothing from the activity, so there is nothing to set up.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}
