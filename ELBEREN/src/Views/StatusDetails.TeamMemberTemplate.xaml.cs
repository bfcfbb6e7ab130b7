/*
 * Builds, in code, the view used for one team member on the status details page. It is a three-row
 * grid: a header showing either an initial badge or a photo beside the name, then a horizontal
 * strip of weekly entries, then a thin separator. Every binding resolves against whatever
 * BindingContext the grid receives, so each item gets its own values.
 */
using FFImageLoading.Svg.Forms;
using ELBEREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    public partial class StatusDetails : ContentPage
    {
        /// <summary>
        /// Returning object matches the Func&lt;object&gt; shape that DataTemplate accepts, the
        /// same way the calendar day template's loader is passed below.
        /// </summary>
        private object LoadTeamMemberTemplate()
        {
            var grid = new Grid
            {
                RowSpacing = 0,
                Padding = new Thickness(0)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The third row has a fixed height of 1 so that it holds only the separator line.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(7, 5, 5, 0)
            };
            Grid.SetRow(header, 0);

            var initialFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.Fill,
                HasShadow = false,
                HeightRequest = 40,
                WidthRequest = 40,
                Padding = new Thickness(0),
                CornerRadius = Device.RuntimePlatform == Device.Android ? 35f
                    : Device.RuntimePlatform == Device.iOS ? 22f : 0f
            };
            Grid.SetColumn(initialFrame, 0);
            initialFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("RandomBackgroundColor"));
            // The converter is looked up in the page's resources first. If it is not there, the
            // application-wide resources are used; that indexer throws if the key is missing there
            // too.
            var visibilityConverter = (IValueConverter)(Resources.TryGetValue("BooleanToVisibilityConverterKey", out var pageConverter)
                ? pageConverter
                : Application.Current.Resources["BooleanToVisibilityConverterKey"]);
            // The badge frame and the photo view both follow IsTeamMemberPhotoVisible. Only the
            // frame's binding goes through the converter, so how the two compare on screen depends
            // on that converter.
            initialFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTeamMemberPhotoVisible", converter: visibilityConverter));

            var initialLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                CharacterSpacing = 2,
                FontAttributes = FontAttributes.Bold
            };
            initialLabel.SetBinding(Label.TextProperty, new Binding("TeamMemberNameInitial"));
            initialFrame.Content = initialLabel;
            header.Children.Add(initialFrame);

            var photoView = new PancakeView
            {
                CornerRadius = new CornerRadius(18),
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            photoView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTeamMemberPhotoVisible"));

            // The image is downsampled to 150 pixels before it is displayed at 35, which keeps
            // decoded bitmaps small.
            var photo = new SvgCachedImage
            {
                DownsampleHeight = 150,
                DownsampleWidth = 150,
                WidthRequest = 35,
                HeightRequest = 35,
                Aspect = Aspect.AspectFill,
                IsVisible = true,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            photo.SetBinding(SvgCachedImage.SourceProperty, new Binding("TeamMemberPhoto"));
            photoView.Content = photo;
            header.Children.Add(photoView);

            var nameLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("TeamMemberName"));
            header.Children.Add(nameLabel);

            grid.Children.Add(header);

            var weeklyData = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(50, 7, 0, 0)
            };
            Grid.SetRow(weeklyData, 1);
            // BindableLayout creates one child view per item in TeamMemberWeeklyData and rebuilds
            // them when the source changes.
            weeklyData.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("TeamMemberWeeklyData"));
            // A single CalendarDayTemplate instance is created per team-member view, and its
            // LoadDataTemplate runs once for each weekly item.
            BindableLayout.SetItemTemplate(weeklyData, new DataTemplate(new CalendarTemplates.CalendarDayTemplate().LoadDataTemplate));
            grid.Children.Add(weeklyData);

            var separator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.DarkGray
            };
            Grid.SetRow(separator, 2);
            grid.Children.Add(separator);

            return grid;
        }
    }
}
