/*
 * Builds the resource-search page's whole view tree in code. The root grid holds a hidden
 * colleague-search dialog in its first row and a scrolling form in its second. The form has
 * pickers, date and time fields, an attendee count and a search button. Most text comes from
 * bindings to the page's binding context. Small static helpers build the fields, so each shares
 * the same padding, SVG string-replace binding and "IsReady" enable binding.
 */
using System;
using System.ComponentModel;
using FFImageLoading.Svg.Forms;
using ELBEREN.Controls;
using ELBEREN.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ELBEREN.Views
{
    public partial class SearchResource : ContentPage
    {
        private const string SearchIcon = "resource://ELBEREN.Resources.Search.svg";
        private const string DownArrowIcon = "resource://ELBEREN.Resources.Downarrow.svg";
        private const string DateIcon = "resource://ELBEREN.Resources.Date.svg";

        /// <summary>
        /// Content is assigned last, so the page shows nothing until every control exists; the
        /// activity indicator, added last to rootGrid, spans both rows and sits above them.
        /// </summary>
        private void InitializeComponent()
        {
            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            Resources = new ResourceDictionary { labelStyle };

            this.SetBinding(TitleProperty, "PageTitleText");
            BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"];

            var fieldPadding = new Thickness(5, 0, 5, 0);

            var rootGrid = new Grid();
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition());
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Colleague search dialog
            lblSearchColleagueDialog = CreateBoundLabel("SearchColleagueText");

            searchColleague = new ExtendedEntry { HorizontalOptions = LayoutOptions.FillAndExpand };
            searchColleague.SetValue(ExtendedEntry.MaxLengthProperty, 30);
            searchColleague.SetBinding(Entry.PlaceholderProperty, "SearchHereText");
            searchColleague.TextChanged += searchColleague_TextChanged;

            imgSearch = new SvgCachedImage
            {
                HeightRequest = 13,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Source = LoadImage(SearchIcon)
            };
            imgSearch.SetBinding(SvgCachedImage.ReplaceStringMapProperty, "ReplaceMap");

            var searchFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = CreateFieldLayout(fieldPadding, true, searchColleague, imgSearch)
            };
            Grid.SetRow(searchFrame, 0);
            Grid.SetColumn(searchFrame, 0);

            lblCancelColleagueSearch = new Label
            {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 60
            };
            lblCancelColleagueSearch.SetBinding(Label.TextProperty, "CancelText");
            Grid.SetRow(lblCancelColleagueSearch, 0);
            Grid.SetColumn(lblCancelColleagueSearch, 1);

            var searchGrid = new Grid();
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            searchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            searchGrid.Children.Add(searchFrame);
            searchGrid.Children.Add(lblCancelColleagueSearch);

            ColleagueList = new ListView { HeightRequest = 300, IsVisible = true };

            var dialogContent = new StackLayout { Spacing = 10 };
            dialogContent.Children.Add(lblSearchColleagueDialog);
            dialogContent.Children.Add(searchGrid);
            dialogContent.Children.Add(ColleagueList);

            colleaguePanelDialog = new StackLayout
            {
                Padding = new Thickness(8),
                IsVisible = false,
                Spacing = 0
            };
            colleaguePanelDialog.Children.Add(dialogContent);
            Grid.SetRow(colleaguePanelDialog, 0);
            Grid.SetColumn(colleaguePanelDialog, 0);
            rootGrid.Children.Add(colleaguePanelDialog);

            // Search form
            searchForm = new ScrollView { Padding = new Thickness(8), IsVisible = true };
            Grid.SetRow(searchForm, 1);
            Grid.SetColumn(searchForm, 0);

            var formStack = new StackLayout { Spacing = 10 };

            lblRegion = CreateBoundLabel("RegionText");
            formStack.Children.Add(lblRegion);
            regionList = new ExtendedPicker();
            SetupPicker(regionList, "RegionName");
            regionList.SelectedIndexChanged += RegionList_SelectedIndexChanged;
            frmRegion = CreateTappableFrame(CreateFieldLayout(fieldPadding, true, regionList, CreateIcon(DownArrowIcon)), Region_Tapped);
            formStack.Children.Add(frmRegion);

            formStack.Children.Add(CreateBoundLabel("LocationText"));
            propertyList = new ExtendedPicker();
            SetupPicker(propertyList, "Name");
            propertyList.SelectedIndexChanged += PropertyList_SelectedIndexChanged;
            frmProperty = CreateTappableFrame(CreateFieldLayout(fieldPadding, true, propertyList, CreateIcon(DownArrowIcon)), Location_Tapped);
            formStack.Children.Add(frmProperty);

            formStack.Children.Add(CreateBoundLabel("ResourceTypeText"));
            resourceTypeList = new ExtendedPicker();
            SetupPicker(resourceTypeList, "NameByCulture");
            resourceTypeList.SelectedIndexChanged += ResourceTypeList_SelectedIndexChanged;
            frmResourceType = CreateTappableFrame(CreateFieldLayout(fieldPadding, true, resourceTypeList, CreateIcon(DownArrowIcon)), ResourceType_Tapped);
            formStack.Children.Add(frmResourceType);

            formStack.Children.Add(CreateBoundLabel("AreaText"));
            areaList = new ExtendedPicker();
            SetupPicker(areaList, "Name");
            areaList.SelectedIndexChanged += areaList_SelectedIndexChanged;
            frmArea = CreateTappableFrame(CreateFieldLayout(fieldPadding, true, areaList, CreateIcon(DownArrowIcon)), Area_Tapped);
            formStack.Children.Add(frmArea);

            lblNeighborhood = CreateBoundLabel("NeighbourhoodText");
            formStack.Children.Add(lblNeighborhood);
            NeighbourhoodList = new ExtendedPicker();
            SetupPicker(NeighbourhoodList, "DisplayName");
            frmNeighbourHood = CreateTappableFrame(CreateFieldLayout(fieldPadding, true, NeighbourhoodList, CreateIcon(DownArrowIcon)), NeighbourHood_Tapped);
            formStack.Children.Add(frmNeighbourHood);

            layoutPanel = new StackLayout();
            layoutPanel.Children.Add(CreateBoundLabel("LayoutText"));
            layoutList = new ExtendedPicker();
            SetupPicker(layoutList, "NameByCulture");
            frmLayout = CreateTappableFrame(CreateFieldLayout(fieldPadding, true, layoutList, CreateIcon(DownArrowIcon)), LayOut_Tapped);
            layoutPanel.Children.Add(frmLayout);
            formStack.Children.Add(layoutPanel);

            formStack.Children.Add(CreateBoundLabel("DateText"));
            startDate = new ExtendedDatePicker { HorizontalOptions = LayoutOptions.FillAndExpand };
            startDate.SetBinding(DatePicker.DateProperty, "StartDate");
            startDate.DateSelected += StartDate_EventHandler;
            formStack.Children.Add(CreateTappableFrame(CreateFieldLayout(fieldPadding, false, startDate, CreateIcon(DateIcon)), DateIcon_Tapped));

            fullHalfDayPanel = new StackLayout { IsVisible = false };
            fullHalfDayPanel.Children.Add(CreateBoundLabel("FullHalfDayText"));
            rdTimeOptions = new RadioGroup();
            rdTimeOptions.CheckedStatusChanged += rdTimeOptions_CheckedStatusChanged;
            rdTimeOptions.KeyColumn = "Key";
            rdTimeOptions.Orientation = StackOrientation.Horizontal;
            rdTimeOptions.TitleColumn = "Value";
            fullHalfDayPanel.Children.Add(new Frame { Content = rdTimeOptions });
            formStack.Children.Add(fullHalfDayPanel);

            var timeLabel = CreateBoundLabel("TimeText");
            timeLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            var timeLabelRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            timeLabelRow.Children.Add(timeLabel);
            formStack.Children.Add(timeLabelRow);

            var timeRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            startTime = new ExtendedTimePicker { VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 100 };
            startTime.SetBinding(TimePicker.TimeProperty, "StartTime");
            var startTimeLayout = new StackLayout { Padding = fieldPadding };
            startTimeLayout.Children.Add(startTime);
            frmStartTime = new Frame
            {
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Content = startTimeLayout
            };
            timeRow.Children.Add(frmStartTime);

            endTime = new ExtendedTimePicker { VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 100 };
            endTime.SetBinding(TimePicker.TimeProperty, "EndTime");
            var endTimeLayout = new StackLayout { Padding = fieldPadding };
            endTimeLayout.Children.Add(endTime);
            frmEndTime = new Frame
            {
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Content = endTimeLayout
            };
            timeRow.Children.Add(frmEndTime);
            formStack.Children.Add(timeRow);

            localTimeText = new Label { IsVisible = false, TextColor = Color.Red };
            localTimeText.SetBinding(Label.TextProperty, "SelectedPropertyLocalTimeText");
            formStack.Children.Add(localTimeText);

            capacityPanel = new StackLayout();
            capacityPanel.Children.Add(CreateBoundLabel("CapactityText"));
            attendies = new ExtendedEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric
            };
            attendies.SetValue(ExtendedEntry.MaxLengthProperty, 5);
            attendies.SetBinding(Entry.TextProperty, "Attendees");
            capacityPanel.Children.Add(new Frame { Content = CreateFieldLayout(new Thickness(5, 0, 0, 0), true, attendies) });
            formStack.Children.Add(capacityPanel);

            colleaguePanel = new StackLayout();
            lblSearchColleague = CreateBoundLabel("SearchColleagueText");
            colleaguePanel.Children.Add(lblSearchColleague);
            txtSearchColleague = new ExtendedEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = false
            };
            txtSearchColleague.SetValue(ExtendedEntry.MaxLengthProperty, 30);
            txtSearchColleague.SetBinding(Entry.PlaceholderProperty, "SearchHereText");
            colleaguePanel.Children.Add(CreateTappableFrame(CreateFieldLayout(fieldPadding, true, txtSearchColleague, CreateIcon(SearchIcon)), Search_Tapped));
            formStack.Children.Add(colleaguePanel);

            Search = new Button();
            Search.SetBinding(VisualElement.IsEnabledProperty, "IsReady");
            Search.Style = (Style)Application.Current.Resources["PrimaryButtonStyle"];
            Search.SetBinding(Button.TextProperty, "SearchText");
            var buttonRow = new StackLayout
            {
                Margin = new Thickness(5, 5, 10, 5),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            buttonRow.Children.Add(Search);
            formStack.Children.Add(buttonRow);

            dummyBox = new BoxView();
            formStack.Children.Add(dummyBox);

            searchForm.Content = formStack;
            rootGrid.Children.Add(searchForm);

            var activityIndicator = new ActivityIndicator();
            Grid.SetRow(activityIndicator, 0);
            Grid.SetRowSpan(activityIndicator, 2);
            Grid.SetColumn(activityIndicator, 0);
            rootGrid.Children.Add(activityIndicator);

            Content = rootGrid;
        }

        private static ImageSource LoadImage(string resource)
        {
            return (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(resource);
        }

        private static SvgCachedImage CreateIcon(string resource)
        {
            var icon = new SvgCachedImage
            {
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 28,
                WidthRequest = 28,
                VerticalOptions = LayoutOptions.Center,
                Source = LoadImage(resource)
            };
            // Binding ReplaceMap lets the binding context swap strings inside the SVG source
            // before it renders.
            icon.SetBinding(SvgCachedImage.ReplaceStringMapProperty, "ReplaceMap");
            return icon;
        }

        private static Label CreateBoundLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        private static StackLayout CreateFieldLayout(Thickness padding, bool bindEnabled, params View[] children)
        {
            var layout = new StackLayout
            {
                Padding = padding,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Only fields passed true follow IsReady; the start-date field passes false, so its
            // layout does not follow IsReady.
            if (bindEnabled)
            {
                layout.SetBinding(VisualElement.IsEnabledProperty, "IsReady");
            }
            foreach (var child in children)
            {
                layout.Children.Add(child);
            }
            return layout;
        }

        private static Frame CreateTappableFrame(View content, EventHandler tapped)
        {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // Taps anywhere in the frame, including on the icon, reach this handler.
            tap.Tapped += tapped;
            var frame = new Frame();
            frame.GestureRecognizers.Add(tap);
            frame.Content = content;
            return frame;
        }

        private static void SetupPicker(Picker picker, string displayPath)
        {
            // With WhenFinished, iOS commits the selection only when the picker closes, so
            // SelectedIndexChanged fires once rather than while scrolling.
            picker.SetValue(iOSSpecific.Picker.UpdateModeProperty, iOSSpecific.UpdateMode.WhenFinished);
            picker.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Each item's displayPath property is shown; for example, regions display
            // "RegionName".
            picker.ItemDisplayBinding = new Binding(displayPath);
        }
    }
}
