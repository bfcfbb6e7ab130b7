/*
 * An Image subclass with an empty constructor and no members of its own.
 */
using Xamarin.Forms;

namespace ELBEREN.CustomRenderers
{
    public class ImageCircle : Image
    {
        public ImageCircle()
        {
        }
    }
}
