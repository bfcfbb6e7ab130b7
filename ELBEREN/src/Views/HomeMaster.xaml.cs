/*
 * Builds the side menu of the home screen: it binds to a HomeViewModel from the service locator,
 * shows the user's name and avatar, and opens admin-only pages on the Home page's detail
 * navigation. Taps on the resource and API URL rows go through SingleClick wrappers to handlers
 * that check IsAdmin, post a push to the main thread and close the menu. Each time the page
 * appears it sets the avatar from Shared.Instance.User and subscribes to "Profile" messages, which
 * refresh the avatar and clear the FFImageLoading cache.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.ExceptionServices;
using ELBEREN.ViewModels;
using System.Linq;
using FFImageLoading;
using FFImageLoading.Cache;
using ELBEREN.Models;
using CommonServiceLocator;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeMaster : ContentPage
    {
        /// <summary>
        /// Resolved once in the constructor and used as the page's BindingContext.
        /// </summary>
        HomeViewModel ViewModel;
        public HomeMaster()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
            var ResourceTapGesture = new TapGestureRecognizer();
            // The tap handler is wrapped in a SingleClick instance, and its Click method is what
            // gets attached, not UpdateResource_Tapped itself.
            ResourceTapGesture.Tapped += new EventHandler((new SingleClick(UpdateResource_Tapped)).Click);
            stkUpdateResource.GestureRecognizers.Add(ResourceTapGesture);

            var ApiTapGesture = new TapGestureRecognizer();
            ApiTapGesture.Tapped += new EventHandler((new SingleClick(UpdateApiUrl_Tapped)).Click);
            stkUpdateApiUrl.GestureRecognizers.Add(ApiTapGesture);


            // Taken from the service locator rather than constructed, so the page uses whatever
            // HomeViewModel instance the container supplies.
            ViewModel = ServiceLocator.Current.GetInstance<HomeViewModel>(); ;
            BindingContext = ViewModel;
            // Top padding is applied only on iOS; other platforms keep the padding set in XAML.
            if (Device.RuntimePlatform == "iOS")
            {
                var mainDisplayInfo = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
                var width = mainDisplayInfo.Width;
                var height = mainDisplayInfo.Height;

                // A display of exactly 750 by 1334 pixels gets 25 units of top padding; every
                // other iOS size, for example 1125 by 2436, gets 33.
                if (width == 750 && height == 1334)
                {
                    rootgrid.Padding = new Thickness(0, 25, 0, 0);
                }
                else
                {
                    rootgrid.Padding = new Thickness(0, 33, 0, 0);
                }
            }
            UserName.Text = Shared.Instance.User.DisplayName;
           
            // With SAML sign-in the logout option is hidden, so this menu offers no logout.
            if (Shared.Instance.IsSAMLEnabled)
            {
                logout.IsVisible = false;
            }

        }
        protected override void OnAppearing()
        {

            // The listener takes string senders with a string argument under the "Profile" message
            // name; the page's state is read from Shared.Instance, not from the message.
            MessagingCenter.Subscribe<string, string>(string.Empty, "Profile", (sender, args) =>
            {
                // Only the "ProfileUpdated" argument redraws the avatar; any argument still
                // reaches the cache invalidation below.
                if (args == "ProfileUpdated")
                {
                    base.OnAppearing();
                    // A photo path containing "userwhiteicon" shows the SVG image and hides the
                    // framed bitmap; any other path shows the bitmap inside its frame.
                    if (Shared.Instance.User.ProfilePhotoPath.Contains("userwhiteicon"))
                    {
                        imgAvatar.IsVisible = false;
                        imgframe.IsVisible = false;
                        imgProfileSVG.IsVisible = true;
                    }
                    else
                    {
                        imgAvatar.IsVisible = true;
                        imgframe.IsVisible = true;
                        imgProfileSVG.IsVisible = false;
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        imgframe.Margin = new Thickness(10);
                        imgframe.CornerRadius = 22;
                        imgframe.HeightRequest = 45;
                        imgframe.WidthRequest = 44;
                    });

                    imgAvatar.Source = Shared.Instance.User.ProfilePhotoPath;
                    imgProfileSVG.Source = Shared.Instance.User.ProfilePhotoPath;

                }

                // Clearing every FFImageLoading cache makes a changed photo at the same path load
                // fresh; failures are reported to App Center instead of being thrown.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await ImageService.Instance.InvalidateCacheAsync(CacheType.All);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                });

            });

            // The same avatar logic runs on every appearance, so the menu reflects the current
            // user even when no message arrives.
            base.OnAppearing();
            if (Shared.Instance.User.ProfilePhotoPath.Contains("userwhiteicon"))
            {
                imgAvatar.IsVisible = false;
                imgframe.IsVisible = false;
                imgProfileSVG.IsVisible = true;
            }
            else
            {
                imgAvatar.IsVisible = true;
                imgframe.IsVisible = true;
                imgProfileSVG.IsVisible = false;
            }

                 Device.BeginInvokeOnMainThread(() =>
                    {
                        imgframe.Margin = new Thickness(10);
                        imgframe.CornerRadius = 22;
                        imgframe.HeightRequest = 45;
                        imgframe.WidthRequest = 44;
                    });

                // Both image views get the same path, and the visibility flags above decide which
                // one is shown.
                imgAvatar.Source = Shared.Instance.User.ProfilePhotoPath;
                imgProfileSVG.Source = Shared.Instance.User.ProfilePhotoPath;
        }
        void Logout_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The catch here only covers scheduling the task; PageHelper.LogOut runs 300 ms
                // later on the main thread.
                Task.Run(async () =>
                {
                    await Task.Delay(300);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        PageHelper.LogOut();
                    });
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        void UpdateResource_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Non-admin users get no response from this tap.
                if (Shared.Instance.User.IsAdmin)
                {
                    // Pushes onto the detail page's stack of the Home master-detail page, then
                    // sets IsPresented to false to close the menu.
                    Device.BeginInvokeOnMainThread(() =>
                        {
                            (Application.Current.MainPage as Home).Detail.Navigation.PushAsync(new FindResource());
                            (Application.Current.MainPage as Home).IsPresented = false;
                        });
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        void UpdateApiUrl_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (Shared.Instance.User.IsAdmin)
                {
                    Device.BeginInvokeOnMainThread(() =>
                     {
                         var nav = (Application.Current.MainPage as Home).Detail.Navigation;
                         // Skips the push when UpdateApiUrl is already on top. For example, stack
                         // [Dashboard, UpdateApiUrl] pushes nothing, while [Dashboard] pushes a
                         // new page.
                         if (nav.NavigationStack.Count == 0 || nav.NavigationStack.Last().GetType() != typeof(UpdateApiUrl))
                         {
                             nav.PushAsync(new UpdateApiUrl());
                             (Application.Current.MainPage as Home).IsPresented = false;
                         }
                     });
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        void ClearAllNavigationItems()
        {

            // The stack is copied first so the loop count stays fixed while pages are popped.
            var navigationStack = (Application.Current.MainPage as Home).Detail.Navigation.NavigationStack.ToList();
            // Pops Count - 1 pages and leaves the root. For example, a stack of 4 pages gets 3
            // pops, and PopAsync is not awaited.
            for (int i = 0; i < navigationStack.Count - 1; i++)
            {
                (Application.Current.MainPage as Home).Detail.Navigation.PopAsync();
            }
        }

    }
}
