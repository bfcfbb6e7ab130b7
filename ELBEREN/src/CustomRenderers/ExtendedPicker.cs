/*
 * A Picker that, on iOS, commits the selected item only when the picker is dismissed rather than
 * while it scrolls.
 */
using Xamarin.Forms;

namespace ELBEREN.CustomRenderers
{
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

    public class ExtendedPicker : Xamarin.Forms.Picker
    {
        public ExtendedPicker()
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUpdateMode(UpdateMode.WhenFinished);
        }
    }
}
