/*
 * Pairs a Xamarin.Forms ImageSource with text for a startup profile status item.
 */
using Xamarin.Forms;

namespace ELBEREN.Models
{
    public class ProfileStatusStartupModel
    {
        public ImageSource ImageItem { get; set; }
        public string ImageContent { get; set; }
    }
}
