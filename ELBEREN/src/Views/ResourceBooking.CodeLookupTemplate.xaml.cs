/*
 * Builds, in code, the row template for a list of code-lookup search results, where each row can
 * show four item properties named Field1 to Field4. Every row holds all of its candidate layouts
 * at once, and each layout is shown or hidden by a boolean on the page's view model. Each label
 * carries a second visibility flag, taken from the view model's lookup configuration, for its own
 * field. Label text binds to the row item, while visibility bindings use the page as their source.
 */
using ELBEREN.CustomRenderers;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    public partial class ResourceBooking : ContentPage
    {
        private DataTemplate CreateSearchResultTemplate()
        {
            // The factory lambda runs once for each row, so every row gets its own new views.
            return new DataTemplate(() =>
            {
                var allFieldsGrid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) }
                    }
                };
                // With source set to the page, the path starts from the page, so the
                // "BindingContext." prefix reaches the page's view model and not the row item.
                allFieldsGrid.SetBinding(IsVisibleProperty, new Binding("BindingContext.IsAllField", source: this));
                // Two-by-two arrangement: Field1 and Field2 on the top row, Field3 and Field4
                // below, in two half-width columns.
                allFieldsGrid.Children.Add(CreateFieldLabel("Field1"), 0, 0);
                allFieldsGrid.Children.Add(CreateFieldLabel("Field2"), 1, 0);
                allFieldsGrid.Children.Add(CreateFieldLabel("Field3"), 0, 1);
                allFieldsGrid.Children.Add(CreateFieldLabel("Field4"), 1, 1);

                // In the first pair, Field1 is pushed to the start and Field2 to the end of its
                // column.
                var firstPairGrid = CreateTwoColumnGrid();
                var field1Label = CreateFieldLabel("Field1");
                field1Label.HorizontalOptions = LayoutOptions.StartAndExpand;
                firstPairGrid.Children.Add(field1Label, 0, 0);
                var field2Label = CreateFieldLabel("Field2");
                field2Label.HorizontalOptions = LayoutOptions.EndAndExpand;
                firstPairGrid.Children.Add(field2Label, 1, 0);

                var secondPairGrid = CreateTwoColumnGrid();
                secondPairGrid.Children.Add(CreateFieldLabel("Field3"), 0, 0);
                secondPairGrid.Children.Add(CreateFieldLabel("Field4"), 1, 0);

                // Stacks the two auto-width pairs vertically, and a single view-model flag shows
                // or hides them together.
                var threeColumnPanel = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children = { firstPairGrid, secondPairGrid }
                };
                threeColumnPanel.SetBinding(IsVisibleProperty, new Binding("BindingContext.IsCDAnyThreeColumnField", source: this));

                // Child order sets top-to-bottom order. Every layout is always built, so more than
                // one can show if the view model sets several flags. The panel bound to
                // IsField23Visible lists Field3 before Field2.
                var content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(5),
                    Children =
                    {
                        allFieldsGrid,
                        threeColumnPanel,
                        CreateFieldPanel("BindingContext.IsField12Visible", StackOrientation.Horizontal, "Field1", "Field2"),
                        CreateFieldPanel("BindingContext.IsField34Visible", StackOrientation.Horizontal, "Field3", "Field4"),
                        CreateFieldPanel("BindingContext.IsField13Visible", StackOrientation.Horizontal, "Field1", "Field3"),
                        CreateFieldPanel("BindingContext.IsField24Visible", StackOrientation.Vertical, "Field2", "Field4"),
                        CreateFieldPanel("BindingContext.IsField14Visible", StackOrientation.Horizontal, "Field1", "Field4"),
                        CreateFieldPanel("BindingContext.IsField23Visible", StackOrientation.Horizontal, "Field3", "Field2"),
                        CreateFieldPanel("BindingContext.IsField1Visible", StackOrientation.Vertical, "Field1"),
                        CreateFieldPanel("BindingContext.IsField2Visible", StackOrientation.Vertical, "Field2"),
                        CreateFieldPanel("BindingContext.IsField3Visible", StackOrientation.Vertical, "Field3"),
                        CreateFieldPanel("BindingContext.IsField4Visible", StackOrientation.Vertical, "Field4")
                    }
                };

                // A list's item template has to produce a cell, so the layout is wrapped in a
                // ViewCell.
                return new ViewCell { View = content };
            });
        }

        /// <summary>
        /// Auto widths size each column to its content, unlike the star-split columns of the
        /// four-field grid.
        /// </summary>
        private static Grid CreateTwoColumnGrid()
        {
            return new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
        }

        /// <summary>
        /// Adds labels in the order given. With no field names, the panel is empty but still
        /// follows its visibility flag.
        /// </summary>
        private StackLayout CreateFieldPanel(string visibilityPath, StackOrientation orientation, params string[] fieldNames)
        {
            var panel = new StackLayout { Orientation = orientation };
            panel.SetBinding(IsVisibleProperty, new Binding(visibilityPath, source: this));
            foreach (var fieldName in fieldNames)
            {
                panel.Children.Add(CreateFieldLabel(fieldName));
            }
            return panel;
        }

        private Label CreateFieldLabel(string fieldName)
        {
            var label = new Label { TextColor = Color.Black };
            // This binding has no source, so it reads the row item's property with the given name,
            // for example Field3.
            label.SetBinding(Label.TextProperty, fieldName);
            // For "Field3" the path is
            // BindingContext.CodeLookupConfigurationData.IsField3VisibleOnSearch. A false flag
            // hides the label even inside a visible panel.
            label.SetBinding(IsVisibleProperty, new Binding("BindingContext.CodeLookupConfigurationData.Is" + fieldName + "VisibleOnSearch", source: this));
            return label;
        }
    }
}
