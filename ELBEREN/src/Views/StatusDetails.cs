/*
 * Builds the view for one calendar day cell. A grid holds a 35-unit rounded frame whose background
 * color is bound to CurrentDayStatusColor. The frame contains a bold, centered label bound to
 * CurrentDayInitial. A small cross image is shown only when IsWeekendCrossVisible is true. Each
 * call to LoadDataTemplate creates a fresh tree, and its bindings resolve against the
 * BindingContext the returned grid receives.
 */
using System.Runtime.CompilerServices;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace ELBEREN.Views {
	public partial class StatusDetails : global::Xamarin.Forms.ContentPage {
		private sealed partial class CalendarTemplates {
			internal sealed partial class CalendarDayTemplate {
				/// <summary>
				/// Usage: <DataTemplate>
				/// </summary>
				internal object @LoadDataTemplate()
				{
					// <Grid Padding="0,0,0,7"
					global::Xamarin.Forms.Grid @dayGrid = new global::Xamarin.Forms.Grid();
					// A separate name scope per call lets every cell register its own
					// "CalendarFrame" without the names clashing across cells.
					INameScope @__namescope = new NameScope();
					NameScope.SetNameScope(@dayGrid, @__namescope);
					@dayGrid.SetValue(Xamarin.Forms.Layout.PaddingProperty, (object)new Thickness(0d, 0d, 0d, 7d));
					// <Frame x:Name="CalendarFrame"
					global::Xamarin.Forms.Frame @CalendarFrame = new global::Xamarin.Forms.Frame();
					@__namescope.RegisterName("CalendarFrame", @CalendarFrame);
					if (@CalendarFrame.StyleId == null)
						@CalendarFrame.StyleId = "CalendarFrame";
					// TwoWay mode also pushes changes to the frame's background color back to the
					// bound source property.
					global::Xamarin.Forms.BindingBase @__Binding_CurrentDayStatusColor = new global::Xamarin.Forms.Binding("CurrentDayStatusColor", BindingMode.TwoWay);
					@CalendarFrame.SetBinding(Frame.BackgroundColorProperty, @__Binding_CurrentDayStatusColor);
					@CalendarFrame.SetValue(Grid.RowProperty, (object)0);
					@CalendarFrame.SetValue(Grid.ColumnProperty, (object)0);
					@CalendarFrame.SetValue(Frame.HasShadowProperty, (object)false);
					@CalendarFrame.SetValue(Frame.HeightRequestProperty, (object)35d);
					@CalendarFrame.SetValue(Frame.WidthRequestProperty, (object)35d);
					@CalendarFrame.SetValue(Xamarin.Forms.Layout.PaddingProperty, (object)new Thickness(0.0));
					// The cast picks the current platform's radius: 25 on Android and 18 on iOS.
					// On the 35x35 frame, 18 is just over half the side (17.5), so the frame draws
					// as a circle.
					@CalendarFrame.SetValue(Frame.CornerRadiusProperty, (float)new OnPlatform<float>() {
						Android = 25f,
						iOS = 18f
					});
					// <Label HorizontalTextAlignment="Center"
					global::Xamarin.Forms.Label @dayLabel = new global::Xamarin.Forms.Label();
					@dayLabel.SetValue(Label.HorizontalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Center"));
					@dayLabel.SetValue(Label.VerticalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Center"));
					global::Xamarin.Forms.BindingBase @__Binding_CurrentDayInitial = new global::Xamarin.Forms.Binding("CurrentDayInitial", BindingMode.TwoWay);
					@dayLabel.SetBinding(Label.TextProperty, @__Binding_CurrentDayInitial);
					@dayLabel.SetValue(Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Bold"));
					// The label becomes the frame's single child, so its text sits centered inside
					// the colored frame.
					@CalendarFrame.SetValue(ContentView.ContentProperty, @dayLabel);
					@dayGrid.Children.Add(@CalendarFrame);
					// <StackLayout IsVisible="{Binding IsWeekendCrossVisible}"
					global::Xamarin.Forms.StackLayout @crossLayout = new global::Xamarin.Forms.StackLayout();
					@crossLayout.SetValue(Xamarin.Forms.Layout.PaddingProperty, (object)new Thickness(0d, 0d, 0d, 15d));
					global::Xamarin.Forms.BindingBase @__Binding_IsWeekendCrossVisible = new global::Xamarin.Forms.Binding("IsWeekendCrossVisible");
					@crossLayout.SetBinding(VisualElement.IsVisibleProperty, @__Binding_IsWeekendCrossVisible);
					//  <Image Source="circlecross.png"
					global::Xamarin.Forms.Image @crossImage = new global::Xamarin.Forms.Image();
					@crossImage.SetValue(Image.SourceProperty, new ImageSourceConverter().ConvertFromInvariantString("circlecross.png"));
					// EndAndExpand pushes the 10x10 cross to the far end of the stack's row.
					@crossImage.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
					@crossImage.SetValue(Image.HeightRequestProperty, 10d);
					@crossImage.SetValue(Image.WidthRequestProperty, 10d);
					@crossLayout.Children.Add(@crossImage);
					// No row or column is set, so the stack also lands in cell 0,0 and is layered
					// over the frame because it is added later.
					@dayGrid.Children.Add(@crossLayout);
					return @dayGrid;
				}
			}
		}
	}
}
