/*
 * A Button subclass with no members, used as the base of both button-based controls.
 */
using Xamarin.Forms;

namespace ELBEREN.CustomRenderers
{
    public class ExtendedButton : Button
    {
    }
}
