/*
 * Builds the attendee-picking page entirely in code and binds it to an AddAttendeesViewModel that
 * supplies every label text, placeholder and enabled state. InitializeComponent stacks three
 * panels in the top row of one grid: an internal-colleague search dialog, an external-colleague
 * dialog with an add-user form, and a search form. Only the search form starts out visible. Below
 * them sit the selected-attendees list and two bottom buttons. The constructors store the meeting
 * context in fields, create the view model, hook its events to the page and set BindingContext
 * last.
 */
using ELBEREN.Common;
using ELBEREN.Common.Models;
using ELBEREN.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using FFImageLoading.Svg.Forms;
using ELBEREN.CustomRenderers;
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.Common.Mobile.Standard.Models;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAttendees : ContentPage
    {
        /// <summary>
        /// Controls kept as fields so that members outside InitializeComponent can reach them;
        /// InitializeComponent assigns each one.
        /// </summary>
        private StackLayout IntColleaguePanelDialog;
        private Label lblSearchColleagueDialog;
        private ExtendedEntry searchIntColleague;
        private SvgCachedImage imgSearch;
        private Label lblCancelColleagueIntSearch;
        private ListView IntColleagueList;
        private StackLayout ExtColleaguePanelDialog;
        private Label lblSearchExtColleagueDialog;
        private ExtendedEntry searchExtColleague;
        private SvgCachedImage imgSearch3;
        private Label lblCancelColleagueExtSearch;
        private Grid ExtUserAddLayout;
        /// <summary>
        /// The four external-user entries bind Text two ways to FirstName, LastName, Email and
        /// CompanyName on the view model, and each also raises its own TextChanged handler.
        /// </summary>
        private ExtendedBorderlessEntry ExtFirstName;
        private ExtendedBorderlessEntry ExtLastName;
        private ExtendedBorderlessEntry ExtEmail;
        private ExtendedBorderlessEntry ExtCompany;
        private StackLayout MandatoryGenericmessagestack;
        private StackLayout MandatoryEmailmessagestack;
        private Button btnAddExtUser;
        private ListView ExtColleagueList;
        /// <summary>
        /// Scroll view holding the two read-only search fields that the user taps to open a search
        /// dialog.
        /// </summary>
        private ScrollView searchForm;
        private StackLayout colleaguePanel;
        private Label lblSearchColleague;
        private ExtendedEntry txtSearchIntColleague;
        private SvgCachedImage imgSearch1;
        private StackLayout extColleaguePanel;
        private Label lblSearchColleagueExt;
        private ExtendedEntry txtSearchExtColleague;
        private SvgCachedImage imgSearch2;
        private StackLayout stackExtUser1;
        private Button btnAddExtUser1;
        private ListView SelectedAttendeesList;
        private StackLayout buttonLayout;
        private Button btnService;
        private Button btnContinue;

        /// <summary>
        /// Builds the layout only and sets no BindingContext, so every binding stays unresolved
        /// until a context is assigned.
        /// </summary>
        public AddAttendees()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Same as the edit-aware overload but without Editaction, so _editaction keeps its default
        /// value.
        /// </summary>
        public AddAttendees(ODataClient odataClient, string siteName, string roles, List<SelectedAttandees> selectedAttandees, string currentAgenda, string OrganizorTimeZone, string LoggedInColleagueId, string MeetingDateTime, string personId)
        {
            InitializeComponent();

            _loggedInColleagueId = LoggedInColleagueId;

            _accountsUtility = new AccountsUtility(odataClient);
            currentAgendaName = currentAgenda;
            // When MeetingDateTime is null, both agenda date fields keep their default; a string
            // DateTime.Parse cannot read throws FormatException out of the constructor.
            if (MeetingDateTime != null)
            {
                currentDateandTimeofAgenda_ExtWithTimeZone = DateTime.Parse(MeetingDateTime);
                currentDateandTimeofAgenda_Int = DateTime.Parse(MeetingDateTime);
            }
            _agendaTimeZoneId = OrganizorTimeZone;

            _personIdBeingEdited = personId;

            var model = new AddAttendeesViewModel(Navigation, odataClient, siteName, roles, selectedAttandees, currentAgenda, OrganizorTimeZone, LoggedInColleagueId);

            // The view model reports external searches, busy state and readiness through events,
            // and the page mirrors them onto its own controls and IsReady.
            model.PerformExternalSearch += ExecuteExternalSearch;
            model.IsBusyChanged += () => ActivityInd.IsRunning = model.IsBusy;
            model.IsReadyChanged += () => IsReady = model.IsReady;

            // Set after the handlers are attached; the bindings created in InitializeComponent
            // then resolve against this model.
            BindingContext = model;
        }

        /// <summary>
        /// Editaction is stored and also passed to the view model, which receives it as an extra
        /// argument.
        /// </summary>
        public AddAttendees(ODataClient odataClient, string siteName, string roles, List<SelectedAttandees> selectedAttandees, string currentAgenda, string OrganizorTimeZone, string LoggedInColleagueId, string MeetingDateTime, string personId, bool Editaction)
        {
            try
            {
                InitializeComponent();

                _accountsUtility = new AccountsUtility(odataClient);
                _editaction = Editaction;
                currentAgendaName = currentAgenda;
                if (MeetingDateTime != null)
                {
                    currentDateandTimeofAgenda_ExtWithTimeZone = DateTime.Parse(MeetingDateTime);
                    currentDateandTimeofAgenda_Int = DateTime.Parse(MeetingDateTime);
                }
                _agendaTimeZoneId = OrganizorTimeZone;
                _loggedInColleagueId = LoggedInColleagueId;
                _personIdBeingEdited = personId;


                var model = new AddAttendeesViewModel(Navigation, odataClient, siteName, roles, selectedAttandees, currentAgenda, OrganizorTimeZone, LoggedInColleagueId, Editaction);

                model.PerformExternalSearch += ExecuteExternalSearch;
                model.IsBusyChanged += () => ActivityInd.IsRunning = model.IsBusy;
                model.IsReadyChanged += () => IsReady = model.IsReady;

                BindingContext = model;

            }
            catch(Exception e)
            {
                // Rethrows with the original stack, so parse or construction errors reach the
                // caller unchanged.
                throw;

            }

        }

        /// <summary>
        /// Main grid rows: row 0 sizes to its content and holds the overlapping dialogs, search
        /// form and activity indicator; rows 1 and 2 share the rest 30 to 40. The
        /// selected-attendees panel starts at row 1 and spans two rows, so it shares row 2 with the
        /// buttons. Both mandatory-message stacks sit in the same cell of the add-user grid and
        /// start hidden. Each list template receives its template, list, containers, main grid and
        /// the page itself through parentValues.
        /// </summary>
        private void InitializeComponent()
        {
            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            Resources = new ResourceDictionary();
            Resources.Add(labelStyle);

            SetBinding(TitleProperty, "PageTitleText");
            BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"];

            var mainGrid = new Grid();
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Star) });

            // Internal colleague search dialog
            lblSearchColleagueDialog = new Label();
            lblSearchColleagueDialog.SetBinding(Label.TextProperty, "SearchIntColleagueText");

            searchIntColleague = new ExtendedEntry { HorizontalOptions = LayoutOptions.FillAndExpand };
            searchIntColleague.SetBinding(Entry.PlaceholderProperty, "SearchHereText");
            searchIntColleague.TextChanged += searchIntColleague_TextChanged;
            searchIntColleague.SetValue(ExtendedEntry.MaxLengthProperty, 30);

            imgSearch = CreateSearchImage();
            lblCancelColleagueIntSearch = CreateCancelLabel();

            var intSearchGrid = new Grid();
            intSearchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            intSearchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            intSearchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            var intSearchFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = CreateSearchBar(searchIntColleague, imgSearch)
            };
            intSearchGrid.Children.Add(intSearchFrame, 0, 0);
            intSearchGrid.Children.Add(lblCancelColleagueIntSearch, 1, 0);

            IntColleagueList = new ListView { IsVisible = true, HeightRequest = 200 };

            var intColleagueStack = new StackLayout
            {
                Spacing = 10,
                Children = { lblSearchColleagueDialog, intSearchGrid, IntColleagueList }
            };

            IntColleaguePanelDialog = new StackLayout
            {
                IsVisible = false,
                Padding = new Thickness(8),
                Spacing = 0,
                Children = { intColleagueStack }
            };

            var intColleagueTemplate = new DataTemplate();
            ((IDataTemplate)intColleagueTemplate).LoadTemplate = new IntColleagueListTemplate
            {
                parentValues = new object[] { intColleagueTemplate, IntColleagueList, intColleagueStack, IntColleaguePanelDialog, mainGrid, this },
                root = this
            }.LoadDataTemplate;
            IntColleagueList.ItemTemplate = intColleagueTemplate;

            mainGrid.Children.Add(IntColleaguePanelDialog, 0, 0);

            // External colleague search dialog
            lblSearchExtColleagueDialog = new Label();
            lblSearchExtColleagueDialog.SetBinding(Label.TextProperty, "SearchExtColleagueText");

            searchExtColleague = new ExtendedEntry { HorizontalOptions = LayoutOptions.FillAndExpand };
            searchExtColleague.SetBinding(Entry.PlaceholderProperty, "SearchHereText");
            searchExtColleague.Unfocused += searchExtColleague_Unfocused;
            searchExtColleague.Focused += searchExtColleague_Focused;
            searchExtColleague.TextChanged += searchExtColleague_TextChanged;
            searchExtColleague.SetValue(ExtendedEntry.MaxLengthProperty, 30);

            imgSearch3 = CreateSearchImage();
            lblCancelColleagueExtSearch = CreateCancelLabel();

            var extSearchGrid = new Grid();
            extSearchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            extSearchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            extSearchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            extSearchGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var extSearchFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = CreateSearchBar(searchExtColleague, imgSearch3)
            };
            extSearchGrid.Children.Add(extSearchFrame, 0, 0);
            extSearchGrid.Children.Add(lblCancelColleagueExtSearch, 1, 0);

            ExtFirstName = CreateExtUserEntry("ExtFirstNameText", "FirstName");
            ExtFirstName.TextChanged += ExtFirstName_TextChanged;

            ExtLastName = CreateExtUserEntry("ExtLastNameText", "LastName");
            ExtLastName.TextChanged += ExtLastName_TextChanged;

            ExtEmail = CreateExtUserEntry("ExtEmailText", "Email");
            ExtEmail.TextChanged += ExtEmail_TextChanged;

            ExtCompany = CreateExtUserEntry("ExtCompanyText", "CompanyName");
            ExtCompany.TextChanged += ExtCompany_TextChanged;

            MandatoryGenericmessagestack = CreateMandatoryMessageStack("RequiredGenericStringText");
            MandatoryEmailmessagestack = CreateMandatoryMessageStack("RequiredEmailStringText");

            btnAddExtUser = CreateAddButton();
            var addExtUserStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(5, 0, 5, 0),
                Children = { btnAddExtUser }
            };
            addExtUserStack.SetBinding(IsEnabledProperty, "IsReady");

            ExtUserAddLayout = new Grid { IsVisible = false };
            for (int row = 0; row < 6; row++)
            {
                ExtUserAddLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            ExtUserAddLayout.Children.Add(CreateExtUserFrame(ExtFirstName, "FirstNameBorderColor"), 0, 0);
            ExtUserAddLayout.Children.Add(CreateExtUserFrame(ExtLastName, "LastNameBorderColor"), 0, 1);
            ExtUserAddLayout.Children.Add(CreateExtUserFrame(ExtEmail, "EmailBorderColor"), 0, 2);
            ExtUserAddLayout.Children.Add(CreateExtUserFrame(ExtCompany, "CompanyBorderColor"), 0, 3);
            ExtUserAddLayout.Children.Add(MandatoryGenericmessagestack, 0, 4);
            ExtUserAddLayout.Children.Add(MandatoryEmailmessagestack, 0, 4);
            ExtUserAddLayout.Children.Add(addExtUserStack, 0, 5);

            Grid.SetColumnSpan(ExtUserAddLayout, 2);
            extSearchGrid.Children.Add(ExtUserAddLayout, 0, 1);

            ExtColleagueList = new ListView { IsVisible = true, HeightRequest = 200 };

            var extColleagueStack = new StackLayout
            {
                Spacing = 10,
                Children = { lblSearchExtColleagueDialog, extSearchGrid, ExtColleagueList }
            };

            ExtColleaguePanelDialog = new StackLayout
            {
                IsVisible = false,
                Padding = new Thickness(8),
                Spacing = 0,
                Children = { extColleagueStack }
            };

            var extColleagueTemplate = new DataTemplate();
            ((IDataTemplate)extColleagueTemplate).LoadTemplate = new ExtColleagueListTemplate
            {
                parentValues = new object[] { extColleagueTemplate, ExtColleagueList, extColleagueStack, ExtColleaguePanelDialog, mainGrid, this },
                root = this
            }.LoadDataTemplate;
            ExtColleagueList.ItemTemplate = extColleagueTemplate;

            mainGrid.Children.Add(ExtColleaguePanelDialog, 0, 0);

            // Search form
            lblSearchColleague = new Label();
            lblSearchColleague.SetBinding(Label.TextProperty, "SearchIntColleagueText");

            txtSearchIntColleague = new ExtendedEntry { IsEnabled = false, HorizontalOptions = LayoutOptions.FillAndExpand };
            txtSearchIntColleague.SetBinding(Entry.PlaceholderProperty, "SearchHereText");
            txtSearchIntColleague.SetValue(ExtendedEntry.MaxLengthProperty, 30);

            imgSearch1 = CreateSearchImage();

            var intSearchTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            intSearchTap.Tapped += IntSearch_Tapped;
            var intSearchField = new Frame { Content = CreateSearchBar(txtSearchIntColleague, imgSearch1) };
            intSearchField.GestureRecognizers.Add(intSearchTap);

            colleaguePanel = new StackLayout { Children = { lblSearchColleague, intSearchField } };

            lblSearchColleagueExt = new Label();
            lblSearchColleagueExt.SetBinding(Label.TextProperty, "SearchExtColleagueText");

            txtSearchExtColleague = new ExtendedEntry { IsEnabled = false, HorizontalOptions = LayoutOptions.FillAndExpand };
            txtSearchExtColleague.SetBinding(Entry.PlaceholderProperty, "SearchHereText");
            txtSearchExtColleague.SetValue(ExtendedEntry.MaxLengthProperty, 30);

            imgSearch2 = CreateSearchImage();

            var extSearchTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            extSearchTap.Tapped += ExtSearch_Tapped;
            var extSearchField = new Frame { Content = CreateSearchBar(txtSearchExtColleague, imgSearch2) };
            extSearchField.GestureRecognizers.Add(extSearchTap);

            extColleaguePanel = new StackLayout { Children = { lblSearchColleagueExt, extSearchField } };
            extColleaguePanel.SetBinding(IsVisibleProperty, "IsExternalColleagueVisible");

            searchForm = new ScrollView
            {
                IsVisible = true,
                Padding = new Thickness(8),
                Content = new StackLayout
                {
                    Spacing = 10,
                    Children = { colleaguePanel, extColleaguePanel }
                }
            };
            mainGrid.Children.Add(searchForm, 0, 0);

            var activityIndicator = new ActivityIndicator();
            Grid.SetRowSpan(activityIndicator, 2);
            mainGrid.Children.Add(activityIndicator, 0, 0);

            // Selected attendees
            var selectedAttendeesLabel = new Label
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            selectedAttendeesLabel.SetBinding(Label.TextProperty, "SelectedAttendeesListMsg");

            btnAddExtUser1 = CreateAddButton();
            stackExtUser1 = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(5, 0, 5, 0),
                Children = { btnAddExtUser1 }
            };
            stackExtUser1.SetBinding(IsEnabledProperty, "IsReady");

            var selectedAttendeesHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Children = { selectedAttendeesLabel, stackExtUser1 }
            };

            SelectedAttendeesList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"],
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            SelectedAttendeesList.SetBinding(ListView.ItemsSourceProperty, "SelectedAttendees");

            var selectedAttendeesScroll = new ScrollView { Content = SelectedAttendeesList };

            var selectedAttendeesPanel = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(8),
                Children = { selectedAttendeesHeader, selectedAttendeesScroll }
            };

            var selectedAttendeesTemplate = new DataTemplate();
            ((IDataTemplate)selectedAttendeesTemplate).LoadTemplate = new SelectedAttendeesListTemplate
            {
                parentValues = new object[] { selectedAttendeesTemplate, SelectedAttendeesList, selectedAttendeesScroll, selectedAttendeesPanel, mainGrid, this },
                root = this
            }.LoadDataTemplate;
            SelectedAttendeesList.ItemTemplate = selectedAttendeesTemplate;

            Grid.SetRowSpan(selectedAttendeesPanel, 2);
            mainGrid.Children.Add(selectedAttendeesPanel, 0, 1);

            // Bottom buttons
            Thickness bottomButtonMargin;
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    bottomButtonMargin = new Thickness(5, 0, 5, 10);
                    break;
                case Device.iOS:
                    bottomButtonMargin = new Thickness(10, 0, 10, 25);
                    break;
                default:
                    bottomButtonMargin = new Thickness(0);
                    break;
            }

            btnService = new Button
            {
                Margin = bottomButtonMargin,
                Style = (Style)Application.Current.Resources["PrimaryButtonStyle"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            btnService.SetBinding(Button.TextProperty, "AddServicesText");

            btnContinue = new Button
            {
                Margin = bottomButtonMargin,
                Style = (Style)Application.Current.Resources["PrimaryButtonStyle"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            btnContinue.SetBinding(Button.TextProperty, "ContinueText");

            var buttonGrid = new Grid();
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
            buttonGrid.RowDefinitions.Add(new RowDefinition());
            buttonGrid.RowDefinitions.Add(new RowDefinition());
            buttonGrid.Children.Add(btnService, 0, 1);
            buttonGrid.Children.Add(btnContinue, 1, 1);

            buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End,
                Children = { buttonGrid }
            };
            mainGrid.Children.Add(buttonLayout, 0, 2);

            Content = mainGrid;
        }

        /// <summary>
        /// Loads the embedded Search.svg through the FFImageLoading converter; ReplaceStringMap is
        /// bound to ReplaceMap, so the view model can swap strings inside the SVG.
        /// </summary>
        private static SvgCachedImage CreateSearchImage()
        {
            var image = new SvgCachedImage
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 20,
                WidthRequest = 20,
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ELBEREN.Resources.Search.svg")
            };
            image.SetBinding(SvgCachedImage.ReplaceStringMapProperty, "ReplaceMap");
            return image;
        }

        /// <summary>
        /// Binding IsEnabled on the container disables both the entry and the icon while the view
        /// model is not ready.
        /// </summary>
        private static StackLayout CreateSearchBar(View entry, View image)
        {
            var searchBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(5, 0, 5, 0),
                Children = { entry, image }
            };
            searchBar.SetBinding(VisualElement.IsEnabledProperty, "IsReady");
            return searchBar;
        }

        private static Label CreateCancelLabel()
        {
            var label = new Label
            {
                HeightRequest = 20,
                WidthRequest = 60,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            label.SetBinding(Label.TextProperty, "CancelText");
            return label;
        }

        /// <summary>
        /// Text binds with the default mode, which for Entry.Text is two-way, so typed values flow
        /// back to the view model; input is capped at 30 characters.
        /// </summary>
        private static ExtendedBorderlessEntry CreateExtUserEntry(string placeholderPath, string textPath)
        {
            var entry = new ExtendedBorderlessEntry
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(ExtendedBorderlessEntry)),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            entry.SetBinding(Entry.PlaceholderProperty, placeholderPath);
            entry.SetBinding(Entry.TextProperty, textPath);
            entry.SetValue(InputView.MaxLengthProperty, 30);
            return entry;
        }

        /// <summary>
        /// The entry is wrapped in a stack and a frame. Both wrappers bind IsEnabled to IsReady, so
        /// either one alone disables the entry.
        /// </summary>
        private static Frame CreateExtUserFrame(View entry, string borderColorPath)
        {
            var entryStack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Children = { entry }
            };
            entryStack.SetBinding(VisualElement.IsEnabledProperty, "IsReady");

            var frame = new Frame
            {
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(2, 2, 3, 2),
                Margin = new Thickness(0),
                Content = entryStack
            };
            // OutlineColor and BorderColor both bind to the same view-model property, so the
            // border changes colour whichever property the platform renderer reads.
            frame.SetBinding(Frame.OutlineColorProperty, borderColorPath, BindingMode.TwoWay);
            frame.SetBinding(Frame.BorderColorProperty, borderColorPath, BindingMode.TwoWay);
            frame.SetBinding(VisualElement.IsEnabledProperty, "IsReady");
            return frame;
        }

        /// <summary>
        /// Red message label; its container starts hidden, and the label binds its text two ways to
        /// the given path.
        /// </summary>
        private static StackLayout CreateMandatoryMessageStack(string textPath)
        {
            var label = new Label
            {
                TextColor = Color.Red,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            label.SetBinding(Label.TextProperty, textPath, BindingMode.TwoWay);

            return new StackLayout
            {
                Padding = new Thickness(3),
                IsVisible = false,
                Children = { label }
            };
        }

        /// <summary>
        /// Used for both the form's add button and the header's add button, so both show the same
        /// btnAddText and share the primary style.
        /// </summary>
        private static Button CreateAddButton()
        {
            var button = new Button
            {
                WidthRequest = 100,
                Style = (Style)Application.Current.Resources["PrimaryButtonStyle"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            button.SetBinding(Button.TextProperty, "btnAddText");
            return button;
        }
    }
}
