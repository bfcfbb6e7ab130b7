/*
 * An empty ScrollView subclass whose members are kept from linker removal.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ELBEREN.CustomRenderers
{
    [Preserve(AllMembers = true)]
    public class CustomScrollView : ScrollView
    {

    }
}
