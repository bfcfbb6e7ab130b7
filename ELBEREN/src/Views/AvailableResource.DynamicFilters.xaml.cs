/*
 * Builds a filter panel from the view model's DynamicFilters, reads the user's input back as
 * search criteria, and pages loaded resources into the displayed list.
 * Filter_BindingContextChanged adds one TableSection per filter to filterTableView. Each section
 * holds a single ViewCell whose BindingContext is the filter and whose view is a Frame wrapping a
 * StackLayout with the input control, picked by the filter's AttributeTypeID. applyFilter_Clicked
 * walks that same tree, so the two methods must keep the same shape and the same type IDs. Apply
 * and clear store criteria in ViewModel.SearchCriteria and reload resources, while loadMore moves
 * the next ten resources into AvailableResourcesTemp. Every handler reports exceptions to App
 * Center Crashes and does not rethrow them.
 */
using ELBEREN.Controls;
using ELBEREN.CustomRenderers;
using ELBEREN.Models;
using ELBEREN.Utilities;
using Microsoft.AppCenter.Crashes;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Keyboard = Xamarin.Forms.Keyboard;


namespace ELBEREN.Views
{
    /// <summary>
    /// Class AvailableResource.
    /// Implements the <see cref="ContentPage" />
    /// </summary>
    /// <seealso cref="ContentPage" />
    public partial class AvailableResource : ContentPage
    {
        /// <summary>
        /// Handles the Clicked event of the applyFilter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void applyFilter_Clicked(object sender, EventArgs e)
        {
            // An exception from a cast, a control lookup or the reload is reported and swallowed,
            // so a failed apply leaves the page open and the earlier criteria in place unless they
            // were already replaced.
            try
            {
                var tableRoot = filterTableView.Root;
                // Collects one criterion for each filter the user actually filled in; filters left
                // at their default add nothing.
                var dynamicFilters = new System.Collections.Generic.List<DynamicFilterCriteria>();

                // Each section was built with exactly one ViewCell, so section[0] is that cell.
                // Its BindingContext is the DynamicFilter it was built from, so the code needs no
                // separate index into ViewModel.DynamicFilters.
                foreach (TableSection section in tableRoot)
                {
                    var cell = section[0] as ViewCell;
                    var dynamicFilter = cell.BindingContext as DynamicFilter;
                    // These keys must match the ones in Filter_BindingContextChanged. The ID is
                    // lower-cased so an upper-case ID still matches the lower-case literals, and
                    // an unlisted type reaches default and adds no criterion.
                    switch (dynamicFilter.AttributeTypeID.ToLower())
                    {
                        case "4187a4cb-df9a-49b4-ae6d-c4ca0e314317":
                            // For this type the build step put an ExtendedEntry first in the
                            // StackLayout inside the Frame, and that entry is read back here.
                            var textFilter = (((cell.View as Frame).Content as StackLayout).Children[0] as ExtendedEntry);
                            // Empty or whitespace-only text is treated as no filter; any other
                            // text is sent exactly as typed.
                            if (!string.IsNullOrWhiteSpace(textFilter.Text))
                            {
                                dynamicFilters.Add(new DynamicFilterCriteria
                                {
                                    AttributeDataTypeName = dynamicFilter.AttributeTypeID,
                                    ResourceTypeAttributeId = dynamicFilter.ResourceTypeAttributeId,
                                    AttributeValue = textFilter.Text
                                });
                            }
                            break;
                        case "18213794-3750-43d9-a868-7e3d843a1450":
                            var numericFilter = (((cell.View as Frame).Content as StackLayout).Children[0] as ExtendedEntry);
                            int numeric = 0;
                            // A criterion is added only when the text parses as an int above zero.
                            // For example "12" is sent, while "0", "-3" or "abc" add nothing. The
                            // raw text, not the parsed number, becomes AttributeValue.
                            if (int.TryParse(numericFilter.Text, out numeric) && numeric > 0)
                            {

                                dynamicFilters.Add(new DynamicFilterCriteria
                                {
                                    AttributeDataTypeName = dynamicFilter.AttributeTypeID,
                                    ResourceTypeAttributeId = dynamicFilter.ResourceTypeAttributeId,
                                    AttributeValue = numericFilter.Text
                                });
                            }
                            break;
                        case "354c15d5-fdf2-46b5-92d4-4849b491c9db":
                            var boolFilter = (((cell.View as Frame).Content as StackLayout).Children[0] as RadioGroup);
                            // The radio keys come from the list built for this type. Null or "0"
                            // means no selection and is skipped, "1" is sent as "true", and any
                            // other key, which here is "2", is sent as "false".
                            if (boolFilter.SelectedId != null && (boolFilter.SelectedId != "0"))
                            {
                                dynamicFilters.Add(new DynamicFilterCriteria
                                {
                                    AttributeDataTypeName = dynamicFilter.AttributeTypeID,
                                    ResourceTypeAttributeId = dynamicFilter.ResourceTypeAttributeId,
                                    AttributeValue = boolFilter.SelectedId == "1" ? "true" : "false"
                                });
                            }
                            break;
                        case "631cee1a-d5ad-4236-8767-99db3ac86e4d":
                            // The ExtendedPicker is first in the StackLayout, ahead of the arrow
                            // image added by the build step.
                            var singleFilter = (((cell.View as Frame).Content as StackLayout).Children[0] as ExtendedPicker);
                            // SelectedIndex must be above zero, so the first LookUpItem is never
                            // sent as a filter. For example, choosing the item at index 2 sends
                            // that item's ListItemId as a string.
                            if (singleFilter.SelectedItem != null && singleFilter.SelectedIndex > 0)
                            {
                                dynamicFilters.Add(new DynamicFilterCriteria
                                {
                                    AttributeDataTypeName = dynamicFilter.AttributeTypeID,
                                    ResourceTypeAttributeId = dynamicFilter.ResourceTypeAttributeId,
                                    AttributeValue = (singleFilter.SelectedItem as FilterLookUpItem).ListItemId.ToString()
                                });
                            }
                            break;
                        case "39e112d4-4fba-48b3-b032-163c439da3f1":
                            // The two children of this StackLayout are the left and right columns
                            // built for this case, so each "column" below is a column of checkboxes.
                            var multipleChoices = ((cell.View as Frame).Content as StackLayout);

                            // Each entry pairs a checked box's position in the original LookUpItem
                            // list with its ControlId, so the selection can be put back in list
                            // order.
                            var multiFilters = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>();
                            int columnIndex = 0;
                            // The first column was filled with items at even indexes and the
                            // second with items at odd indexes, which the position arithmetic
                            // below depends on.
                            foreach (StackLayout column in multipleChoices.Children)
                            {
                                // Consecutive boxes in one column are two list positions apart,
                                // because the build step alternated items between the two columns.
                                int columnCount = 2;
                                int col = 0;
                                // The second, odd-indexed column starts at position 1, and the
                                // first starts at 0.
                                if (columnIndex % 2 != 0)
                                {
                                    col = 1;
                                }
                                foreach (CustomCheckBox checkBox in column.Children)
                                {
                                    if (checkBox.Checked)
                                        multiFilters.Add(new System.Collections.Generic.KeyValuePair<int, string>(col, checkBox.ControlId));
                                    // For example, the left column gets positions 0, 2, 4 and the
                                    // right column gets 1, 3, 5, which are the indexes the items
                                    // had in LookUpItem.
                                    col += columnCount;
                                }
                                columnIndex++;
                            }
                            // The check is needed because Aggregate without a seed throws on an
                            // empty sequence, and with no boxes checked no criterion should be
                            // added anyway.
                            if(multiFilters.Count > 0)
                            {
                                // Sorting by position restores list order and joins the IDs with
                                // ":". For example, with items A, B, C, D and only A and D
                                // checked, the pairs are (0,A) and (3,D), giving "A:D" in
                                // ControlId values.
                                var selectedIds = multiFilters
                                    .OrderBy(kv => kv.Key)
                                    .Select(kv => kv.Value).Aggregate((s1, s2) => s1 + ":" + s2);

                                dynamicFilters.Add(new DynamicFilterCriteria
                                {
                                    AttributeDataTypeName = dynamicFilter.AttributeTypeID,
                                    ResourceTypeAttributeId = dynamicFilter.ResourceTypeAttributeId,
                                    AttributeValue = selectedIds
                                });

                            }
                            break;
                
                        default:
                            break;
                    }
                }

                // Criteria are stored, the panel closes and resources reload only if at least one
                // filter was filled. Otherwise an alert asks the user to choose a criterion, and
                // SearchCriteria keeps its previous DynamicFilters.
                if (dynamicFilters.Count > 0)
                {
                    ViewModel.SearchCriteria.DynamicFilters = dynamicFilters.ToArray();
                    filterPanel.IsVisible = false;
                    // Reloads with the same false argument that clearFilter_Clicked uses.
                    await ViewModel.GetAvailableResource(false);
                }
                else
                {
                    await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Available_SelectFilterCriteria, MessageConstants.Alert_Ok);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Handles the Clicked event of the clearFilter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void clearFilter_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The criteria are set to null rather than to an empty array before the reload.
                ViewModel.SearchCriteria.DynamicFilters = null;
                // Rebuilds the panel so every control returns to its empty default. This method
                // ignores sender and e, so passing nulls is fine.
                Filter_BindingContextChanged(null, null);
                filterPanel.IsVisible = false;
                await this.ViewModel.GetAvailableResource(false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Filters the binding context changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Filter_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                // With no filter definitions the existing table is left as it is.
                if (this.ViewModel.DynamicFilters != null)
                {
                    // A new root discards earlier sections and their controls, so rebuilding never
                    // duplicates sections and never keeps old input.
                    filterTableView.Root = new TableRoot();
                    filterTableView.Intent = TableIntent.Settings;
                    // One Style instance is shared by every filter's Frame.
                    var filtercontentStyle = new Style(typeof(Frame))
                    {
                        Setters =
                        {
                            new Setter
                            {
                                Property = View.MarginProperty,
                                Value = new Thickness(5, 3, 5, 3)
                            },
                            new Setter
                            {
                                Property = Xamarin.Forms.Layout.PaddingProperty,
                                Value = new Thickness(5, 0, 5, 0)
                            },
                            new Setter
                            {
                                Property = Frame.CornerRadiusProperty,
                                Value = 5d
                            }
                        },
                    };
                    // Sections appear in DynamicFilters order. The apply step depends on each
                    // cell's BindingContext rather than on this order.
                    foreach (var filter in this.ViewModel.DynamicFilters)
                    {

                        // Each case puts its control first in the StackLayout and sets the cell's
                        // BindingContext to the filter, because applyFilter_Clicked reads both
                        // back.
                        switch (filter.AttributeTypeID.ToLower())
                        {
                            case "4187a4cb-df9a-49b4-ae6d-c4ca0e314317":
                                // Text box filter.
                                var textLayout = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                                // Free-text entry, capped at 100 characters.
                                textLayout.Children.Add(new ExtendedEntry
                                {
                                    Placeholder = GeneralConstants.ENTER + " " + filter.AttributeName + ".",
                                    MaxLength = 100,
                                    MinimumHeightRequest = 40,
                                    HeightRequest = 40,
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                });
                                var textGroup = new TableSection(filter.AttributeName);
                                textGroup.Add(new ViewCell { View = new Frame { Content = textLayout, Style = filtercontentStyle }, BindingContext = filter });
                                filterTableView.Root.Add(textGroup);
                                break;
                            case "18213794-3750-43d9-a868-7e3d843a1450":
                                // Let's go with number filter
                                var numericLayout = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
                                // At most five characters, so a valid entry stays well inside int
                                // range when applyFilter_Clicked parses it; for example, 99999
                                // fits.
                                numericLayout.Children.Add(new ExtendedEntry
                                {
                                    Placeholder = GeneralConstants.ENTER + " " + filter.AttributeName + ".",
                                    MaxLength = 5,
                                    MinimumHeightRequest = 40,
                                    HeightRequest = 40,
                                    Keyboard = Keyboard.Numeric,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                });
                                var numericGroup = new TableSection(filter.AttributeName);
                                numericGroup.Add(new ViewCell { View = new Frame { Content = numericLayout, Style = filtercontentStyle }, BindingContext = filter });
                                filterTableView.Root.Add(numericGroup);
                                break;
                            case "354c15d5-fdf2-46b5-92d4-4849b491c9db":
                                var multipleToggle = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
                                // The keys "0", "1" and "2" are the values applyFilter_Clicked
                                // interprets as no selection, true and false.
                                var dataClassificationList = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>()
                                    {
                                        new System.Collections.Generic.KeyValuePair<string, string>("0", GeneralConstants.NO_SELECTION),
                                        new System.Collections.Generic.KeyValuePair<string, string>("1", GeneralConstants.YES),
                                        new System.Collections.Generic.KeyValuePair<string, string>("2", GeneralConstants.NO)
                                    };
                                // DefaultCheckedKey "0" makes a fresh panel start with no
                                // selection, which yields no criterion on apply.
                                var dataClassificationRadio = new RadioGroup
                                {
                                    TitleColumn = "Value",
                                    KeyColumn = "Key",
                                    Orientation = StackOrientation.Horizontal,
                                    DefaultCheckedKey = "0",
                                };

                                dataClassificationRadio.ItemSource = dataClassificationList;
                                multipleToggle.Children.Add(dataClassificationRadio);

                                var toggleGroup = new TableSection(filter.AttributeName);
                                toggleGroup.Add(new ViewCell { View = new Frame { Content = multipleToggle, Style = filtercontentStyle }, BindingContext = filter });
                                filterTableView.Root.Add(toggleGroup);
                                break;
                            case "631cee1a-d5ad-4236-8767-99db3ac86e4d":
                                // Time to go for picker.

                                var singleFilterPicker = new ExtendedPicker
                                {
                                    Title = "Select " + filter.AttributeName + ".",
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    MinimumHeightRequest = 40,
                                    HeightRequest = 40
                                };
                                // The picker shows the filter's own LookUpItem objects by Name,
                                // and applyFilter_Clicked casts SelectedItem back to
                                // FilterLookUpItem to read its ListItemId.
                                singleFilterPicker.ItemsSource = filter.LookUpItem;
                                singleFilterPicker.ItemDisplayBinding = new Binding("Name");
                                var singleFilterlayout = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, Padding = new Thickness(5, 0, 5, 0) };
                                singleFilterlayout.Children.Add(singleFilterPicker);
                                var downarrow = new Image() { Source = "downarrow", HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                                singleFilterlayout.Children.Add(downarrow);
                                // The tap recognizer is on the whole layout, so tapping the arrow
                                // image or the space around the picker focuses the picker and
                                // opens it.
                                var downArrowTap = new TapGestureRecognizer();
                                downArrowTap.Tapped += (s, e1) => {
                                    // handle the tap
                                    singleFilterPicker.Focus();
                                };
                                singleFilterlayout.GestureRecognizers.Add(downArrowTap);


                                var singleFilterGroup = new TableSection(filter.AttributeName);
                                singleFilterGroup.Add(new ViewCell { View = new Frame { Content = singleFilterlayout, Style = filtercontentStyle }, BindingContext = filter });
                                filterTableView.Root.Add(singleFilterGroup);
                                break;

                            case "39e112d4-4fba-48b3-b032-163c439da3f1":
                                // Checkboxes get created rather than radio buttons.
                                var multipleLayout = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, Spacing = 0 };
                                
                                // Flips after every item, so items go left, right, left and so on:
                                // index 0 goes to the left column, 1 to the right and 2 to the
                                // left.
                                bool isEven = true;
                                var leftCol = new StackLayout() { HorizontalOptions = LayoutOptions.Start };
                                var rightCol = new StackLayout() { HorizontalOptions = LayoutOptions.CenterAndExpand };
                                // The left column is added before the right, so in
                                // applyFilter_Clicked child 0 is the even-indexed column and child
                                // 1 the odd-indexed one.
                                multipleLayout.Children.Add(leftCol);
                                multipleLayout.Children.Add(rightCol);

                                foreach (FilterLookUpItem item in filter.LookUpItem)
                                {
                                    StackLayout column = null;
                                    // Split up even index to go to left and odd index to right.
                                    if (isEven)
                                    {
                                        column = leftCol;
                                        
                                    }
                                    else
                                    {
                                        column = rightCol;
                                    }

                                    isEven = !isEven;
                                    // ControlId holds the item's ListItemId, which
                                    // applyFilter_Clicked joins into the criterion value for
                                    // checked boxes.
                                    column.Children.Add(new CustomCheckBox
                                    {
                                        Text = item.Name,
                                        ControlId = item.ListItemId,
                                        VerticalOptions = LayoutOptions.Start,
                                        HorizontalOptions = LayoutOptions.StartAndExpand,
                                        HeightRequest = 37
                                    });

                                }
                                var multipleGroup = new TableSection(filter.AttributeName);
                                multipleGroup.Add(new ViewCell { View = new Frame { Content = multipleLayout, Style = filtercontentStyle }, BindingContext = filter });
                                filterTableView.Root.Add(multipleGroup);
                                break;

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Handles the Clicked event of the loadMore control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void loadMore_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Does nothing if there is no view model or no loaded resources.
                if (this.ViewModel != null && this.ViewModel.AvailableResources != null && this.ViewModel.AvailableResources.Any())
                {
                    // Appends only while the displayed list is shorter than the full list.
                    if (this.ViewModel.AvailableResources.Count > this.ViewModel.AvailableResourcesTemp.Count)
                    {
                        // The paging position comes from LoadonDemandCount, not from the size of
                        // AvailableResourcesTemp. For example, with 25 resources and a count of
                        // 10, this adds items 10 to 19.
                        foreach (Models.Resource availableResource in this.ViewModel.AvailableResources.Skip(this.ViewModel.LoadonDemandCount).Take(10))
                        {
                            this.ViewModel.AvailableResourcesTemp.Add(availableResource);
                        }
                        // The count goes up by 10 even when fewer than ten items were added. For
                        // example, after adding items 20 to 24 it becomes 30.
                        this.ViewModel.LoadonDemandCount += 10;
                        // IsLoadmore stays true only while unshown items remain. For example, 25 >
                        // 20 keeps it true, and 25 > 30 sets it false.
                        if (this.ViewModel.AvailableResources.Count > this.ViewModel.LoadonDemandCount)
                        {
                            this.ViewModel.IsLoadmore = true;
                        }
                        else
                        {
                            this.ViewModel.IsLoadmore = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Passes straight to the base class, so the back button keeps its default behaviour.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
