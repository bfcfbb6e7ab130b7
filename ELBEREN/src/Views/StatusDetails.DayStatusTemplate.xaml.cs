/*
 * Builds the item template for one calendar day: a zero-spacing vertical stack with a frame,
 * coloured and lettered from the day item, above a day-number label. Tapping the stack runs
 * SetStatusCommand with the tapped day item. PlatformValue picks the corner radius and padding per
 * platform.
 */
using Xamarin.Forms;

namespace ELBEREN.Views
{
	public partial class StatusDetails : ContentPage
	{
		private DataTemplate CreateDayStatusTemplate()
		{
			return new DataTemplate(() =>
			{
				var dayLayout = new StackLayout
				{
					Spacing = 0d,
					Padding = new Thickness(0d)
				};

				var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
				// The explicit source resolves the command from the binding context of
				// Statusdetails, not from the day item the template is bound to.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SetStatusCommand", source: Statusdetails));
				// The path "." passes the whole day item as the command parameter.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				dayLayout.GestureRecognizers.Add(tapGesture);

				var calendarFrame = new Frame
				{
					StyleId = "CalendarFrame",
					HasShadow = false,
					HeightRequest = 37d,
					WidthRequest = 35d,
					Padding = new Thickness(0d),
					CornerRadius = PlatformValue(28f, 18f, 0f)
				};
				calendarFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CurrentDayStatusColor", BindingMode.OneWay));
				Grid.SetRow(calendarFrame, 0);
				Grid.SetColumn(calendarFrame, 0);

				var initialLabel = new Label
				{
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					FontAttributes = FontAttributes.Bold
				};
				initialLabel.SetBinding(Label.TextProperty, new Binding("CurrentDayInitial", BindingMode.OneWay));
				calendarFrame.Content = initialLabel;
				dayLayout.Children.Add(calendarFrame);

				var dayLabel = new Label
				{
					WidthRequest = 35d,
					HorizontalTextAlignment = TextAlignment.Center,
					FontAttributes = FontAttributes.Bold,
					VerticalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.End,
					Padding = PlatformValue(new Thickness(8d), new Thickness(5d), default(Thickness))
				};
				Grid.SetColumn(dayLabel, 1);
				Grid.SetRow(dayLabel, 0);
				dayLabel.SetBinding(Label.TextProperty, new Binding("CurrentDay", BindingMode.OneWay));
				dayLayout.Children.Add(dayLabel);

				return dayLayout;
			});
		}

		private static T PlatformValue<T>(T android, T iOS, T otherwise)
		{
			// Android gets the first argument, iOS the second and every other platform the third;
			// for CornerRadius that gives 28, 18 or 0.
			if (Device.RuntimePlatform == Device.Android)
				return android;
			if (Device.RuntimePlatform == Device.iOS)
				return iOS;
			return otherwise;
		}
	}
}
