/*
 * Builds, in code, the list cell for one add-on row, and looks up resources from the page or the
 * application. Every binding resolves against the cell's binding context, the row item, so
 * selection, quantity, price, notes and menu text all come from that item. Long-press context
 * actions pass either the item's Notes value or the whole item to the page's handlers. The
 * quantity stepper's minus and plus taps run commands on the item itself. FindResource supplies
 * the colour converter while the cell is being built.
 */
using ELBEREN.CustomRenderers;
using ELBEREN.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    public partial class ResourceService : ContentPage
    {
        private ViewCell CreateAddOnCell()
        {
            var cell = new ViewCell();

            var notesItem = new MenuItem { Icon = "alert" };
            notesItem.Clicked += OnNotes;
            // OnNotes receives the item's Notes value as the command parameter, not the row item.
            notesItem.SetBinding(MenuItem.CommandParameterProperty, "Notes");
            notesItem.SetBinding(MenuItem.TextProperty, "NotesText");
            cell.ContextActions.Add(notesItem);

            var duplicateItem = new MenuItem { Icon = "duplicate" };
            duplicateItem.Clicked += OnDuplicate;
            // "." binds the whole row item, so OnDuplicate gets the item itself.
            duplicateItem.SetBinding(MenuItem.CommandParameterProperty, ".");
            duplicateItem.SetBinding(MenuItem.TextProperty, "DuplicateText");
            cell.ContextActions.Add(duplicateItem);

            // Marking the action destructive lets each platform style it apart from the other two
            // actions.
            var detailItem = new MenuItem { Icon = "detail", IsDestructive = true };
            detailItem.Clicked += OnDetail;
            detailItem.SetBinding(MenuItem.CommandParameterProperty, ".");
            detailItem.SetBinding(MenuItem.TextProperty, "DetailText");
            cell.ContextActions.Add(detailItem);

            var grid = new Grid { Padding = new Thickness(5) };
            // Star widths split the space inside the 5-unit padding 60:40; a 310-wide cell leaves
            // 300, giving 180 and 120.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });

            var checkBox = new CustomCheckBox
            {
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(checkBox, 0);
            Grid.SetColumn(checkBox, 0);
            checkBox.SetBinding(CustomCheckBox.CheckedProperty, "IsSelected");
            // The add-on name is shown as the checkbox label through Button's text property.
            checkBox.SetBinding(Button.TextProperty, "AddOnName");
            grid.Children.Add(checkBox);

            var notesImage = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Source = "notes",
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(notesImage, 0);
            // The icon shares column 0 with the checkbox; End alignment pins it to that column's
            // right edge, on top of the checkbox area.
            Grid.SetColumn(notesImage, 0);
            notesImage.SetBinding(VisualElement.IsVisibleProperty, "ShowNotesIcon");
            grid.Children.Add(notesImage);

            var quantityLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(quantityLayout, 0);
            Grid.SetColumn(quantityLayout, 1);
            // The stepper's enabled state follows IsSelected, so it tracks the checkbox.
            quantityLayout.SetBinding(VisualElement.IsEnabledProperty, "IsSelected");

            var decreaseFrame = new Frame
            {
                Padding = new Thickness(5, 3, 5, 3),
                BackgroundColor = Color.LightGray,
                CornerRadius = 5f,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Start
            };
            var decreaseTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The tap runs the item's QuantityDecreaseCommand; the page code here never changes
            // Quantity itself.
            decreaseTap.SetBinding(TapGestureRecognizer.CommandProperty, "QuantityDecreaseCommand");
            decreaseFrame.GestureRecognizers.Add(decreaseTap);
            decreaseFrame.Content = new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "  -  ",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            quantityLayout.Children.Add(decreaseFrame);

            var quantityFrame = new Frame
            {
                Padding = new Thickness(5, 3, 5, 3),
                CornerRadius = 5f,
                HorizontalOptions = LayoutOptions.Center
            };
            // The converter is fetched once per cell creation; if no resource has that key,
            // FindResource returns null and the binding runs with no converter.
            quantityFrame.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("ActiveStatus", converter: (IValueConverter)FindResource("colorConverter")));

            var quantityStack = new StackLayout { VerticalOptions = LayoutOptions.Center };

            var quantityLabel = new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            quantityLabel.SetBinding(VisualElement.IsEnabledProperty, "IsSelected");
            // Quantity is shown as bound; any limits on its value are set by the item's commands,
            // not by this label.
            quantityLabel.SetBinding(Label.TextProperty, "Quantity");
            quantityStack.Children.Add(quantityLabel);

            // A one-unit spacer whose 30-unit minimum width keeps the quantity frame from
            // collapsing when the number is short.
            quantityStack.Children.Add(new BoxView { HeightRequest = 1, MinimumWidthRequest = 30 });

            var priceSeparator = new BoxView { HeightRequest = 2, Color = Color.White };
            // The separator and the price label both bind ShowPrice, so they appear and hide
            // together.
            priceSeparator.SetBinding(VisualElement.IsVisibleProperty, "ShowPrice");
            quantityStack.Children.Add(priceSeparator);

            var priceLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };
            priceLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowPrice");
            priceLabel.SetBinding(Label.TextProperty, "TotalPrice");
            quantityStack.Children.Add(priceLabel);

            quantityFrame.Content = quantityStack;
            quantityLayout.Children.Add(quantityFrame);

            var increaseFrame = new Frame
            {
                Padding = new Thickness(5, 3, 5, 3),
                BackgroundColor = Color.LightGray,
                CornerRadius = 5f,
                HorizontalOptions = LayoutOptions.End
            };
            var increaseTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // Mirrors the minus button: the tap runs the item's QuantityIncreaseCommand.
            increaseTap.SetBinding(TapGestureRecognizer.CommandProperty, "QuantityIncreaseCommand");
            increaseFrame.GestureRecognizers.Add(increaseTap);
            increaseFrame.Content = new Label
            {
                BindingContext = "24",
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = "  +  ",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            quantityLayout.Children.Add(increaseFrame);

            // The stepper row is added to the grid only once its three frames are in place, then
            // the grid becomes the cell's view.
            grid.Children.Add(quantityLayout);
            cell.View = grid;
            return cell;
        }

        /// <summary>
        /// Looks up the page's own resources first, then the application's, so a page key hides an
        /// application key of the same name.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Returns null when neither dictionary holds the key, or when no application is
            // running.
            return null;
        }
    }
}
