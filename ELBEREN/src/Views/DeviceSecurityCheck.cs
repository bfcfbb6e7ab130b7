using Xamarin.Forms;

using ELBEREN.Utilities;

namespace ELBEREN.Views
{
	/// <summary>
	/// Page that shows only a message telling the user the device is not authorised. It has no
	/// controls, so the user cannot move on from it.
	/// </summary>
	public class DeviceSecurityCheck : ContentPage
	{
		public DeviceSecurityCheck()
		{
			// Despite its name, this is the layout container that holds the message label.
			var lblDeviceSecure = new StackLayout();
            lblDeviceSecure.Padding = new Thickness(5);
            lblDeviceSecure.Children.Add(new Label() { Text = GeneralConstants.IOSUnAuthorisedDeviceMsg, TextColor = Color.Black, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center });
			
			Content = lblDeviceSecure;
        }
	}
}
