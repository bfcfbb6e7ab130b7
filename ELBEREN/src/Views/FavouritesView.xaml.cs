/*
 * Builds the favourites page around a view-model taken from the service locator, and rebuilds a
 * set of collapsible groups each time a "GenerateDynamicExpander" message arrives carrying a
 * resource collection. The message handler groups the resources by type name and creates one
 * expander per group, with a tappable header and one row per resource. Taps on a row's delete icon
 * go to the view-model's delete command. The view-model keeps a reference to the page's container
 * in ExpanderStack, and its selection state decides which group opens already expanded. The
 * remaining handlers move focus to pickers when the areas around them are tapped.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ELBEREN.ViewModels;
using CommonServiceLocator;
using ELBEREN.Models;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ELBEREN.Views
{
    /// <summary>
    /// This class is used to handle the functionality of Favourites Page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavouritesView : ContentPage
    {
        #region Private Members

        /// <summary>
        /// Resolved once in the constructor and also used as the BindingContext; the message
        /// handler reads the selected type name and visibility flag from it.
        /// </summary>
        private readonly FavouritesViewModel ViewModel;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FavouritesView"/> class.
        /// </summary>
        public FavouritesView()
        {
            // Must run before anything else so DynamicExpanderLayout and the pickers exist before
            // the code below uses them.
            InitializeComponent();

            ViewModel = ServiceLocator.Current.GetInstance<FavouritesViewModel>();
            this.BindingContext = ViewModel;
            // Gives the view-model direct access to the container, so it can work with the
            // generated expanders.
            ViewModel.ExpanderStack = this.DynamicExpanderLayout;

            // Subscribes this page to messages whose sender type is string and whose payload is an
            // ObservableCollection<ResourceInfobasedonId>; the null source accepts such messages
            // from any sender.
            MessagingCenter.Subscribe<string, ObservableCollection<ResourceInfobasedonId>>(this, "GenerateDynamicExpander", (sender, args) =>

            {
                try
                {
                    // A null or empty payload skips the rebuild, so the expanders already on
                    // screen stay as they are.
                    if (args != null && args.Any() == true)
                    {
                        // BeginInvokeOnMainThread queues the rebuild instead of running it now, so
                        // exceptions thrown inside it are not caught by the surrounding try block.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Clearing first means each message replaces the groups rather than
                            // adding to them.
                            DynamicExpanderLayout.Children.Clear();

                            // GroupBy keeps the order in which each type name first appears; for
                            // types Room, Desk, Room this gives Room with two resources, then Desk
                            // with one.
                            var groupedList = args.GroupBy(item => item.ResourceTypeName).Select(group => new { ResourceTypeName = group.Key, Resources = group.ToList() });

                            foreach (var _objResourceInfo in groupedList)

                            {
                                Expander _expander = new Expander();

                                StackLayout _mainHeader = new StackLayout()
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    BackgroundColor = Color.White,
                                    Padding = 10,
                                    Spacing = 6
                                };


                                Image _imgExpander = new Image()
                                {
                                    Source = "expand.png",
                                    HeightRequest = 20,
                                    WidthRequest = 20,
                                    HorizontalOptions = LayoutOptions.Start,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                };

                                // Tapping the header flips the expander and swaps its icon; the
                                // lambda captures this iteration's _expander and _imgExpander
                                // because both are declared inside the loop.
                                _mainHeader.GestureRecognizers.Add(new TapGestureRecognizer
                                {
                                    Command = new Command(() =>
                                    {
                                        _expander.IsExpanded = !_expander.IsExpanded;
                                        UpdateImage(_expander, _imgExpander);
                                    }),
                                });

                                Label _header = new Label()
                                {
                                    Text = _objResourceInfo.ResourceTypeName,
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = 16,
                                    HorizontalOptions = LayoutOptions.FillAndExpand
                                };
                                _mainHeader.Children.Add(_imgExpander);
                                _mainHeader.Children.Add(_header);

                                _expander.Header = _mainHeader;

                                StackLayout _content = new StackLayout()
                                {
                                    BackgroundColor = Color.White,
                                    Spacing = 6,
                                    Padding = new Thickness(5),
                                };

                                // Each resource becomes one row, with its name on the left and its
                                // delete icon pushed to the right.
                                foreach (var resource in _objResourceInfo.Resources)
                                {
                                    Image _deleteIcon = new Image()
                                    {
                                        Source = resource.DeleteIcon,
                                        HeightRequest = 18,
                                        WidthRequest = 18,
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.EndAndExpand
                                    };

                                    Label _resourceName = new Label()
                                    {
                                        Text = resource.Name,
                                        TextColor = Color.Black,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        HorizontalOptions = LayoutOptions.StartAndExpand
                                    };


                                    var _deleteGestureRecognizer = new TapGestureRecognizer();

                                    _deleteIcon.GestureRecognizers.Add(_deleteGestureRecognizer);

                                    // The command is run only if CanExecute accepts this row's
                                    // resource, which the handler captures from the current loop
                                    // iteration.
                                    _deleteGestureRecognizer.Tapped += async (s, e) =>
                                    {
                                        if (this.BindingContext is FavouritesViewModel viewModel && viewModel.ResourceDeleteCommand.CanExecute(resource))
                                        {
                                            viewModel.ResourceDeleteCommand.Execute(resource);

                                        }

                                    };
                                    StackLayout _nameAndIconLayout = new StackLayout()
                                    {
                                        Orientation = StackOrientation.Horizontal,
                                        Spacing = 6,
                                        Padding = 5
                                    };
                                    _nameAndIconLayout.Children.Add(_resourceName);
                                    _nameAndIconLayout.Children.Add(_deleteIcon);

                                    StackLayout _iconHolderLayout = new StackLayout()
                                    {
                                        Orientation = StackOrientation.Vertical,
                                        Padding = 5
                                    };
                                    _iconHolderLayout.Children.Add(_nameAndIconLayout);

                                    _content.Children.Add(_iconHolderLayout);
                                }

                                _expander.Content = _content;

                                // The expander's own Tapped event also flips IsExpanded and
                                // refreshes the icon through UpdateImage.
                                _expander.Tapped += (s, e) =>
                                   {
                                       _expander.IsExpanded = !_expander.IsExpanded;
                                       UpdateImage(_expander, _imgExpander);
                                   };

                                // Only the group whose name matches SelectedResourceTypeName opens
                                // expanded, and only while IsSelectedExpanderVisible is true;
                                // every other group keeps its default state and the expand image.
                                if (_objResourceInfo.ResourceTypeName == this.ViewModel.SelectedResourceTypeName && this.ViewModel.IsSelectedExpanderVisible)
                                {
                                    _expander.IsExpanded = true;
                                    // IsExpanded was set just above, so this branch applies
                                    // collapse.png.
                                    if (_expander.IsExpanded == true)
                                    {
                                        _imgExpander.Source = "collapse.png";
                                    }
                                    else
                                    {
                                        _imgExpander.Source = "expand.png";
                                    }
                                }

                                // Expanders are added in the same order as the groups.
                                DynamicExpanderLayout.Children.Add(_expander);

                            }
                        });
                    }

                    // Runs even when the payload is empty, and runs before the queued rebuild has
                    // finished.
                    this.ViewModel.ExpanderStack = this.DynamicExpanderLayout;
                }
                catch (Exception ex)
                {
                    // Errors raised while setting up the rebuild are reported to App Center
                    // instead of being passed on to the caller.
                    Crashes.TrackError(ex);
                }
            }
            , null);

        }
        /// <summary>
        /// Keeps the header icon in step with the expander's state: collapse.png while expanded,
        /// expand.png while collapsed; called after each toggle.
        /// </summary>
        void UpdateImage(Expander expander, Image image)

        {

            if (expander.IsExpanded == true)
            {
                image.Source = "collapse.png";
            }

            else
            {
                image.Source = "expand.png";
            }
        }
        #endregion
        #region EventHandlers

        /// <summary>
        /// Invokes when picker area tapped for focusing it.
        /// </summary>
        void Area_Tapped(object sender, EventArgs e)
        {
            // Focus moves only when the picker is enabled, so tapping a disabled area does
            // nothing.
            if (this.areaList.IsEnabled == true)
            {
                this.areaList.Focus();
            }
        }

        /// <summary>
        /// Invokes when picker neighbourhood tapped for focusing it.
        /// </summary>
        void NeighbourHood_Tapped(object sender, EventArgs e)
        {
            // Same rule as the area picker: a disabled neighbourhood picker is never focused.
            if (this.neighbourhoodList.IsEnabled == true)
            {
                this.neighbourhoodList.Focus();
            }
        }

        /// <summary>
        /// Invokes when picker roomResourceTypeList tapped for focusing it.
        /// </summary>
        void RoomResourceTypeList_Tapped(object sender, EventArgs e)
        {
            // Unlike the area and neighbourhood handlers, this one focuses the picker without
            // checking IsEnabled.
            this.roomResourceTypeList.Focus();
        }

        /// <summary>
        /// Invokes when picker deskResourceTypeList tapped for focusing it.
        /// </summary>
        void DeskResourceTypeList_Tapped(object sender, EventArgs e)
        {

            // Also focuses without checking IsEnabled.
            this.deskResourceTypeList.Focus();
        }


        #endregion
    }
}
