/*
 * Builds the scan-detail page in code: a 30/70 image-and-content grid under a grey loading
 * overlay, bound by property name to the binding context. Controls that are used later are kept in
 * fields, and shared colours and styles are looked up through FindStaticResource.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using ELBEREN.CustomRenderers;
using ELBEREN.Behaviors;
using ELBEREN.Utilities;
using System.Linq;
using FFImageLoading.Svg.Forms;

namespace ELBEREN.Views
{
	/// <summary>
	/// ScanDetail : Scan Code Details
	/// </summary>
	public partial class ScanDetail : ContentPage
	{
		// The controls InitializeComponent builds, as compiled XAML would declare them.
		ScanDetail scanDetail;
		Frame flipFrame, frmEndTime, frmextendHours;
		StackLayout marqueeResourceName, frontFrame, backFrame, capacityLayout, scancodeLayout, IntervalStack, IntervalEndTimePicker, IntervalIncDec;
		Label timeText, bookingDateLongFormat, ResourceStartTime, minus, ResourceEndTime, scheduleMtrlIcon, PropertytimeText, PropertybookingDateLongFormat,
			startTimeProperty, Propertyminus, endTimeProperty, PropertyscheduleMtrlIcon, feature, interval, lblLoadingText;
		SvgCachedImage location, capacity;
		Button btnCheckOut, btnBookThisRoom, btnCheckIn, btnExtend;
		ExtendedTimePicker endTime, propertyendTime;
		ExtendedPicker extendHours;
		ContentView popupLoadingView;

		/// <summary>
		/// Looks in the page dictionary first, then the application's, and returns null if neither
		/// has the key; a null cast to Color throws.
		/// </summary>
		private object FindStaticResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}

		/// <summary>
		/// Resources is replaced before any lookup, so page-level keys are only these four. The
		/// overlay is added last, so it draws above the grid.
		/// </summary>
		private void InitializeComponent()
		{
			scanDetail = this;

			var labelStyle = new Style(typeof(Label));
			labelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
			labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
			labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#F26D27") });
			var resources = new ResourceDictionary();
			resources.Add(labelStyle);
			resources.Add("imagePathConverter", new ImagePathConverter());
			resources.Add("timeSpanConverter", new TimeSpanToTimeStringConverter());
			resources.Add("IntervalBgColor", Color.FromHex("#020C30"));
			Resources = resources;

			this.SetBinding(TitleProperty, "PageTitleText");
			BackgroundColor = (Color)FindStaticResource("LightBackgroundColor");

			var rootLayout = new AbsoluteLayout
			{
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var pageGrid = new Grid();
			AbsoluteLayout.SetLayoutBounds(pageGrid, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(pageGrid, AbsoluteLayoutFlags.All);
			pageGrid.ColumnDefinitions.Add(new ColumnDefinition());
			pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Star) });
			pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70, GridUnitType.Star) });

			var imageGrid = new Grid();
			Grid.SetRow(imageGrid, 0);
			Grid.SetColumn(imageGrid, 0);
			var resourceImage = new Image
			{
				Aspect = Aspect.AspectFill,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			resourceImage.SetBinding(Image.SourceProperty, new Binding("Resource.ImageFileUrl", converter: (IValueConverter)resources["imagePathConverter"], converterParameter: "Resource"));
			imageGrid.Children.Add(resourceImage);
			pageGrid.Children.Add(imageGrid);

			var contentLayout = new StackLayout
			{
				Margin = new Thickness(5),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 5,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(contentLayout, 1);
			Grid.SetColumn(contentLayout, 0);

			var headerLayout = new StackLayout
			{
				Margin = new Thickness(3, -50, 3, 10),
				Padding = new Thickness(10, 10, 0, 10),
				BackgroundColor = (Color)FindStaticResource("DarkBackgroundColor"),
				Orientation = StackOrientation.Vertical,
				Spacing = 4
			};

			var headerGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			flipFrame = new Frame
			{
				Margin = new Thickness(0, -25, 2, 0),
				Padding = new Thickness(5, 10, 5, 10),
				BackgroundColor = Color.Green,
				CornerRadius = 5,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			Grid.SetRow(flipFrame, 0);
			Grid.SetRowSpan(flipFrame, 2);
			Grid.SetColumn(flipFrame, 1);

			var nameScrollView = new CustomScrollView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
				IsEnabled = Device.RuntimePlatform != Device.Android,
				Orientation = ScrollOrientation.Horizontal
			};
			Grid.SetRow(nameScrollView, 0);
			Grid.SetColumn(nameScrollView, 0);

			marqueeResourceName = new StackLayout
			{
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0
			};
			var marqueeBehavior = new MarqueeBehavior();
			marqueeBehavior.SetBinding(MarqueeBehavior.BookingTimeFrameWidthProperty, new Binding("Width", source: flipFrame));
			marqueeBehavior.SetBinding(MarqueeBehavior.PageWidthProperty, new Binding("Width", source: scanDetail));
			marqueeResourceName.Behaviors.Add(marqueeBehavior);

			var resourceNameLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				LineBreakMode = LineBreakMode.TailTruncation,
				TextColor = (Color)FindStaticResource("SubHeaderButtonTextColour")
			};
			resourceNameLabel.SetBinding(Label.TextProperty, "Resource.ResourceName");
			marqueeResourceName.Children.Add(resourceNameLabel);
			nameScrollView.Content = marqueeResourceName;
			headerGrid.Children.Add(nameScrollView);

			var flipContent = new StackLayout();

			frontFrame = new StackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				MinimumWidthRequest = 150,
				Orientation = StackOrientation.Vertical,
				Spacing = 3
			};

			timeText = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				TextColor = Color.White
			};
			timeText.SetBinding(Label.TextProperty, "MyTimeText");
			frontFrame.Children.Add(timeText);

			bookingDateLongFormat = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				LineBreakMode = LineBreakMode.TailTruncation,
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			bookingDateLongFormat.SetBinding(Label.TextProperty, "BookingDateLongFormat");
			frontFrame.Children.Add(bookingDateLongFormat);

			var resourceTimeLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				VerticalOptions = LayoutOptions.EndAndExpand
			};

			ResourceStartTime = new Label
			{
				FontAttributes = FontAttributes.None,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				LineBreakMode = LineBreakMode.NoWrap,
				TextColor = Color.White
			};
			ResourceStartTime.SetBinding(Label.TextProperty, "Resource.StartTimeUpdated");
			resourceTimeLayout.Children.Add(ResourceStartTime);

			minus = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = " - ",
				TextColor = Color.White
			};
			resourceTimeLayout.Children.Add(minus);

			ResourceEndTime = new Label
			{
				FontAttributes = FontAttributes.None,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				LineBreakMode = LineBreakMode.NoWrap,
				TextColor = Color.White
			};
			ResourceEndTime.SetBinding(Label.TextProperty, "Resource.EndTimeUpdated");
			resourceTimeLayout.Children.Add(ResourceEndTime);
			frontFrame.Children.Add(resourceTimeLayout);

			scheduleMtrlIcon = new Label
			{
				FontFamily = "Material",
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.Center,
				IsVisible = true,
				Text = "schedule",
				TextColor = Color.Red,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			var scheduleTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			scheduleTap.Tapped += TapGestureRecognizer_Tapped_1;
			scheduleMtrlIcon.GestureRecognizers.Add(scheduleTap);
			frontFrame.Children.Add(scheduleMtrlIcon);
			flipContent.Children.Add(frontFrame);

			backFrame = new StackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				IsVisible = false,
				MinimumWidthRequest = 150,
				Orientation = StackOrientation.Vertical,
				Spacing = 3
			};

			PropertytimeText = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				TextColor = Color.White
			};
			PropertytimeText.SetBinding(Label.TextProperty, "PropertyTimeText");
			backFrame.Children.Add(PropertytimeText);

			PropertybookingDateLongFormat = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				LineBreakMode = LineBreakMode.TailTruncation,
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			PropertybookingDateLongFormat.SetBinding(Label.TextProperty, "BookingDateLongFormat");
			backFrame.Children.Add(PropertybookingDateLongFormat);

			var propertyTimeLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				VerticalOptions = LayoutOptions.EndAndExpand
			};

			startTimeProperty = new Label
			{
				FontAttributes = FontAttributes.None,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				LineBreakMode = LineBreakMode.NoWrap,
				TextColor = Color.White
			};
			startTimeProperty.SetBinding(Label.TextProperty, "Resource.SelectedPropertyLocalTimeText");
			propertyTimeLayout.Children.Add(startTimeProperty);

			Propertyminus = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = " - ",
				TextColor = Color.White
			};
			propertyTimeLayout.Children.Add(Propertyminus);

			endTimeProperty = new Label
			{
				FontAttributes = FontAttributes.None,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				LineBreakMode = LineBreakMode.NoWrap,
				TextColor = Color.White
			};
			endTimeProperty.SetBinding(Label.TextProperty, "Resource.SelectedPropertyLocalTimeEndText");
			propertyTimeLayout.Children.Add(endTimeProperty);
			backFrame.Children.Add(propertyTimeLayout);

			PropertyscheduleMtrlIcon = new Label
			{
				FontFamily = "Material",
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.Center,
				Text = "schedule",
				TextColor = Color.Red,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			var propertyScheduleTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			propertyScheduleTap.Tapped += TapGestureRecognizer_Tapped_1;
			PropertyscheduleMtrlIcon.GestureRecognizers.Add(propertyScheduleTap);
			backFrame.Children.Add(PropertyscheduleMtrlIcon);
			flipContent.Children.Add(backFrame);

			flipFrame.Content = flipContent;
			headerGrid.Children.Add(flipFrame);

			var detailsLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
			Grid.SetRow(detailsLayout, 1);
			Grid.SetColumn(detailsLayout, 0);

			var addressLayout = new StackLayout
			{
				Padding = new Thickness(0, 5, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0
			};

			location = new SvgCachedImage
			{
				Margin = new Thickness(0, 0, 10, 0),
				HeightRequest = 15,
				Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ELBEREN.Resources.Location.svg"),
				WidthRequest = 15
			};
			location.SetBinding(SvgCachedImage.ReplaceStringMapProperty, "ReplaceMap");
			addressLayout.Children.Add(location);

			var addressLabel = new SingleLineLabel
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = Color.White
			};
			addressLabel.SetBinding(Label.TextProperty, "Resource.ResourceAddress");
			addressLayout.Children.Add(addressLabel);
			detailsLayout.Children.Add(addressLayout);

			var capacityRow = new StackLayout { Orientation = StackOrientation.Horizontal };

			capacityLayout = new StackLayout
			{
				Padding = new Thickness(0, 0, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0
			};

			capacity = new SvgCachedImage
			{
				Margin = new Thickness(0, 0, 10, 0),
				HeightRequest = 15,
				Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ELBEREN.Resources.Capacity.svg"),
				WidthRequest = 15
			};
			capacity.SetBinding(SvgCachedImage.ReplaceStringMapProperty, "ReplaceMap");
			capacityLayout.Children.Add(capacity);

			var capacityLabel = new SingleLineLabel
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = Color.White,
				VerticalTextAlignment = TextAlignment.Center
			};
			capacityLabel.SetBinding(Label.TextProperty, "CapacityText");
			capacityLayout.Children.Add(capacityLabel);
			capacityRow.Children.Add(capacityLayout);

			scancodeLayout = new StackLayout
			{
				Padding = new Thickness(0, 0, 0, 0),
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0
			};
			var qrImage = new Image
			{
				Margin = new Thickness(0, 0, 10, 0),
				Source = "Qr_green"
			};
			scancodeLayout.Children.Add(qrImage);
			capacityRow.Children.Add(scancodeLayout);
			detailsLayout.Children.Add(capacityRow);
			headerGrid.Children.Add(detailsLayout);

			headerLayout.Children.Add(headerGrid);
			contentLayout.Children.Add(headerLayout);

			var bodyScrollView = new ScrollView();
			var bodyLayout = new StackLayout { Orientation = StackOrientation.Vertical };

			var requireAuthLabel = new Label
			{
				Margin = new Thickness(5),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = Color.DarkRed
			};
			requireAuthLabel.SetBinding(VisualElement.IsVisibleProperty, "Resource.IsRequireAuth");
			requireAuthLabel.SetBinding(Label.TextProperty, "ResourceReqAuthText");
			bodyLayout.Children.Add(requireAuthLabel);

			var overviewLayout = new StackLayout
			{
				Margin = new Thickness(5),
				Orientation = StackOrientation.Vertical,
				Spacing = 5
			};
			var overviewLabel = new Label();
			overviewLabel.SetBinding(Label.TextProperty, "OverviewText");
			overviewLayout.Children.Add(overviewLabel);

			var descriptionLayout = new StackLayout
			{
				MinimumHeightRequest = 500,
				Orientation = StackOrientation.Vertical
			};
			var descriptionLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				Style = (Style)FindStaticResource("RegularLabel"),
				TextColor = Color.Black
			};
			descriptionLabel.SetBinding(Label.TextProperty, "Resource.ResourceDescription");
			descriptionLayout.Children.Add(descriptionLabel);
			overviewLayout.Children.Add(descriptionLayout);
			bodyLayout.Children.Add(overviewLayout);

			var featureLayout = new StackLayout
			{
				Margin = new Thickness(5),
				Orientation = StackOrientation.Vertical,
				Spacing = 5
			};
			feature = new Label();
			feature.SetBinding(Label.TextProperty, "FeaturesText");
			featureLayout.Children.Add(feature);

			var featureIconsLayout = new StackLayout();
			featureIconsLayout.SetBinding(BindableObject.BindingContextProperty, "Resource.FeatureIcons");
			featureIconsLayout.BindingContextChanged += StackLayout_BindingContextChanged;
			featureIconsLayout.Orientation = StackOrientation.Vertical;
			featureIconsLayout.VerticalOptions = LayoutOptions.EndAndExpand;
			featureLayout.Children.Add(featureIconsLayout);
			bodyLayout.Children.Add(featureLayout);

			var checkOutLayout = new StackLayout
			{
				Margin = new Thickness(5, 5, 10, 0),
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.EndAndExpand
			};
			btnCheckOut = new Button();
			btnCheckOut.Clicked += btnCheckOut_Clicked;
			btnCheckOut.SetBinding(VisualElement.IsEnabledProperty, "IsReady");
			btnCheckOut.IsVisible = false;
			btnCheckOut.Style = (Style)FindStaticResource("PrimaryButtonStyle");
			btnCheckOut.SetBinding(Button.TextProperty, "CheckoutText");
			btnCheckOut.VerticalOptions = LayoutOptions.EndAndExpand;
			checkOutLayout.Children.Add(btnCheckOut);
			bodyLayout.Children.Add(checkOutLayout);

			IntervalStack = new StackLayout
			{
				Margin = new Thickness(5),
				BackgroundColor = Color.Transparent,
				Orientation = StackOrientation.Horizontal,
				Spacing = 5
			};

			interval = new Label { Margin = new Thickness(0, 7, 0, 0) };
			interval.SetBinding(Label.TextProperty, "IntervalText");
			IntervalStack.Children.Add(interval);

			IntervalEndTimePicker = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsVisible = false,
				Orientation = StackOrientation.Horizontal
			};
			var endTimeLayout = new StackLayout { Padding = new Thickness(8, 0, 5, 0) };

			endTime = new ExtendedTimePicker { VerticalOptions = LayoutOptions.CenterAndExpand };
			endTime.SetBinding(TimePicker.TimeProperty, "Resource.EndTime");
			endTimeLayout.Children.Add(endTime);

			propertyendTime = new ExtendedTimePicker { VerticalOptions = LayoutOptions.CenterAndExpand };
			propertyendTime.SetBinding(TimePicker.TimeProperty, "Resource.ReverseEndTime");
			endTimeLayout.Children.Add(propertyendTime);

			frmEndTime = new Frame
			{
				CornerRadius = 5,
				HorizontalOptions = LayoutOptions.Center,
				Content = endTimeLayout
			};
			IntervalEndTimePicker.Children.Add(frmEndTime);
			IntervalStack.Children.Add(IntervalEndTimePicker);

			IntervalIncDec = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsVisible = false,
				Orientation = StackOrientation.Horizontal
			};
			var extendHoursLayout = new StackLayout { Padding = new Thickness(8, 0, 5, 0) };

			extendHours = new ExtendedPicker { HorizontalOptions = LayoutOptions.CenterAndExpand };
			extendHours.SelectedIndexChanged += ExtendHours_SelectedIndexChanged;
			extendHoursLayout.Children.Add(extendHours);

			frmextendHours = new Frame
			{
				CornerRadius = 5,
				HorizontalOptions = LayoutOptions.Center,
				Content = extendHoursLayout
			};
			IntervalIncDec.Children.Add(frmextendHours);
			IntervalStack.Children.Add(IntervalIncDec);
			bodyLayout.Children.Add(IntervalStack);

			var actionLayout = new StackLayout
			{
				Margin = new Thickness(5, 5, 10, 0),
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.EndAndExpand
			};
			var actionGrid = new Grid();
			actionGrid.ColumnDefinitions.Add(new ColumnDefinition());
			actionGrid.RowDefinitions.Add(new RowDefinition());

			btnBookThisRoom = new Button();
			Grid.SetRow(btnBookThisRoom, 0);
			Grid.SetColumn(btnBookThisRoom, 0);
			btnBookThisRoom.SetBinding(VisualElement.IsEnabledProperty, "IsReady");
			btnBookThisRoom.IsVisible = false;
			btnBookThisRoom.Style = (Style)FindStaticResource("PrimaryButtonStyle");
			btnBookThisRoom.SetBinding(Button.TextProperty, "BookThisRoomText");
			btnBookThisRoom.VerticalOptions = LayoutOptions.EndAndExpand;
			actionGrid.Children.Add(btnBookThisRoom);

			btnCheckIn = new Button();
			Grid.SetRow(btnCheckIn, 0);
			Grid.SetColumn(btnCheckIn, 0);
			btnCheckIn.SetBinding(VisualElement.IsEnabledProperty, "IsReady");
			btnCheckIn.IsVisible = false;
			btnCheckIn.Style = (Style)FindStaticResource("PrimaryButtonStyle");
			btnCheckIn.SetBinding(Button.TextProperty, "CheckInText");
			btnCheckIn.VerticalOptions = LayoutOptions.EndAndExpand;
			actionGrid.Children.Add(btnCheckIn);

			btnExtend = new Button();
			Grid.SetRow(btnExtend, 0);
			Grid.SetColumn(btnExtend, 0);
			btnExtend.SetBinding(VisualElement.IsEnabledProperty, "IsReady");
			btnExtend.IsVisible = false;
			btnExtend.Style = (Style)FindStaticResource("PrimaryButtonStyle");
			btnExtend.SetBinding(Button.TextProperty, "ExtendText");
			btnExtend.VerticalOptions = LayoutOptions.EndAndExpand;
			actionGrid.Children.Add(btnExtend);

			var busyIndicator = new ActivityIndicator
			{
				BackgroundColor = (Color)FindStaticResource("LightBackgroundColor"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Scale = 1,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(busyIndicator, 0);
			Grid.SetColumn(busyIndicator, 0);
			busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
			actionGrid.Children.Add(busyIndicator);

			actionLayout.Children.Add(actionGrid);
			bodyLayout.Children.Add(actionLayout);
			bodyScrollView.Content = bodyLayout;
			contentLayout.Children.Add(bodyScrollView);
			pageGrid.Children.Add(contentLayout);
			rootLayout.Children.Add(pageGrid);

			popupLoadingView = new ContentView
			{
				Padding = new Thickness(10, 0),
				BackgroundColor = Color.FromHex("#C0808080")
			};
			AbsoluteLayout.SetLayoutBounds(popupLoadingView, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(popupLoadingView, AbsoluteLayoutFlags.All);
			popupLoadingView.SetBinding(VisualElement.IsVisibleProperty, "IsFreeBusyCalled");

			var popupCenterLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			var popupBoxLayout = new StackLayout
			{
				Margin = new Thickness(20),
				Padding = new Thickness(10),
				BackgroundColor = Color.White,
				Orientation = StackOrientation.Vertical
			};
			var loadingIndicator = new ActivityIndicator
			{
				IsRunning = true,
				IsVisible = true
			};
			popupBoxLayout.Children.Add(loadingIndicator);

			lblLoadingText = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				Style = (Style)FindStaticResource("RegularLabel"),
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			lblLoadingText.SetBinding(Label.TextProperty, "CheckingExchangeResource");
			popupBoxLayout.Children.Add(lblLoadingText);
			popupCenterLayout.Children.Add(popupBoxLayout);
			popupLoadingView.Content = popupCenterLayout;
			rootLayout.Children.Add(popupLoadingView);

			Content = rootLayout;
		}
	}
}
