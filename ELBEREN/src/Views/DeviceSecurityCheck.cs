/*
 * Builds a page whose only content is a centred black label showing the unauthorised-device
 * message from GeneralConstants.
 */
using Xamarin.Forms;

using ELBEREN.Utilities;

namespace ELBEREN.Views
{
	public class DeviceSecurityCheck : ContentPage
	{
		public DeviceSecurityCheck()
		{
			// This is the layout container that holds the message label.
			var messageLayout = new StackLayout();
            messageLayout.Padding = new Thickness(5);
            // CenterAndExpand on both axes lets the label take the free space, so the text sits
            // mid-page.
            messageLayout.Children.Add(new Label() { Text = GeneralConstants.IOSUnAuthorisedDeviceMsg, TextColor = Color.Black, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center });
			
			Content = messageLayout;
        }
	}
}
