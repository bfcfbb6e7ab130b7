// Replaces Rg.Plugins.Popup's popup navigation: a stack of popup pages over the app's page. A pushed
// popup gets its renderers, as Android's platform gives a page it shows, and its appearing
// (OnAppearing, Appearing), a removed one its disappearing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        /// <summary>Closes the top popup.</summary>
        public static Task PopAsync(bool animate = true) => Instance.PopAsync(animate);

        private class PopupStackNavigation : IPopupNavigation
        {
            private readonly List<PopupPage> stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack
            {
                get
                {
                    lock (stack)
                        return stack.ToArray();
                }
            }

            /// <summary>
            /// animate is ignored and the task is already complete; Rg.Plugins.Popup plays the
            /// popup's animation when animate is true and completes after it.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (page == null)
                    throw new ArgumentNullException(nameof(page));
                lock (stack)
                {
                    if (stack.Contains(page))
                        throw new InvalidOperationException("The page is already in the popup stack.");
                    stack.Add(page);
                }
                Xamarin.Forms.Platform.Android.Platform.CreateRendererWithContext(page, Xamarin.Forms.Forms.Context);
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                PopupPage top;
                lock (stack)
                {
                    if (stack.Count == 0)
                        throw new InvalidOperationException("No page in the popup stack.");
                    top = stack[stack.Count - 1];
                }
                return RemovePageAsync(top, animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                var pages = PopupStack;
                for (var i = pages.Count - 1; i >= 0; i--)
                    await RemovePageAsync(pages[i], animate);
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                lock (stack)
                {
                    if (!stack.Remove(page))
                        throw new InvalidOperationException("The page is not in the popup stack.");
                }
                page.SendDisappearing();
                return Task.CompletedTask;
            }
        }
    }
}
