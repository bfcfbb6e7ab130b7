// Replaces Rg.Plugins.Popup's PopupPage: a page shown over the current one. A tap on the background
// (fed by the host through SendBackgroundClickAsync) raises BackgroundClicked and closes the popup
// unless OnBackgroundClicked returns false.
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Pages")]

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public event EventHandler BackgroundClicked;

        /// <summary>Called on a background tap; true closes the popup.</summary>
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        public async Task SendBackgroundClickAsync()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (OnBackgroundClicked() && PopupNavigation.Instance.PopupStack.Contains(this))
                await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
