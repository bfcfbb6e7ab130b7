/*
 * An Entry subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace ELBEREN.CustomRenderers
{
    public class ExtendedBorderlessEntry : Entry
    {

    }
}
