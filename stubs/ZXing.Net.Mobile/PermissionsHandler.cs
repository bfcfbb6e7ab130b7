// Stands in for ZXing.Net.Mobile's Android permission handler: the camera here needs no permission
// request, so no result is awaited and the one handed on is let go.
using Permission = Android.Content.PM.Permission;

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
