/*
 * Scrolls an attached StackLayout sideways like a ticker when its binding context carries a long
 * resource name or address. Attaching stores the layout and subscribes to BindingContextChanged.
 * Each context change checks the text length for the recognised context type, and if the check
 * passes it starts a 70 ms timer. Each tick shifts the layout 2 units left and wraps it back once
 * it has fully scrolled out. A generation counter keeps only the newest timer running, and
 * detaching clears the flag every tick returns, so the timer ends on its next tick.
 */
using System;
using ELBEREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Resource = ELBEREN.Models.Resource;

namespace ELBEREN.Behaviors
{
    [Preserve(AllMembers = true)]
    class MarqueeBehavior : Behavior<StackLayout>
    {
        /// <summary>
        /// PageWidth and BookingTimeFrameWidth only set the restart offset once the text has
        /// scrolled out; see the wrap in StartAnimation.
        /// </summary>
        public static readonly BindableProperty PageWidthProperty = BindableProperty.Create("PageWidth", typeof(double),
                                                      typeof(MarqueeBehavior), defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty BookingTimeFrameWidthProperty = BindableProperty.Create("BookingTimeFrameWidth", typeof(double),
                                                      typeof(MarqueeBehavior), defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// Every tick returns this value; it is set true on attach and false on detach, so false
        /// ends the timer at its next tick.
        /// </summary>
        bool isStartTimer = false;
        /// <summary>
        /// Every StartAnimation call increments this. A tick whose captured value no longer matches
        /// stops, so repeated context changes leave only one running timer.
        /// </summary>
        int timerGeneration;
        StackLayout stack { get; set; }

        public double PageWidth
        {
            get { return (double)GetValue(PageWidthProperty); }
            set { SetValue(PageWidthProperty, value); }
        }

        public double BookingTimeFrameWidth
        {
            get { return (double)GetValue(BookingTimeFrameWidthProperty); }
            set { SetValue(BookingTimeFrameWidthProperty, value); }
        }

        protected override void OnAttachedTo(StackLayout stackLayout)
        {
            base.OnAttachedTo(stackLayout);
            stack = stackLayout;
            isStartTimer = true;
            stackLayout.BindingContextChanged += StackLayout_BindingContextChanged;

        }

        /// <summary>
        /// Returns early when the text is known to be under 20 characters. Every other path for a
        /// recognised context starts the scroll, including some where the name is null.
        /// </summary>
        private void StackLayout_BindingContextChanged(object sender, EventArgs e)
        {
            if (sender is StackLayout container)
            {
                if (container.BindingContext is ResourceDetailViewModel detailsVM)
                {
                    if (detailsVM != null)
                    {
                        // When both are present, only a short or missing item name together with a
                        // missing resource name stops here. A short item name with a long resource
                        // name falls through and scrolls.
                        if (detailsVM.ResourceItem != null && detailsVM.Resource != null)
                        {
                            if (detailsVM.ResourceItem?.ResourceName == null || detailsVM.ResourceItem?.ResourceName.Length < 20)
                            {
                                if (detailsVM.Resource?.ResourceName == null)
                                    return;
                            }
                        }

                        if (detailsVM.ResourceItem != null && detailsVM.Resource == null)
                        {
                            if (detailsVM.ResourceItem?.ResourceName == null || detailsVM.ResourceItem?.ResourceName.Length < 20)
                                return;
                        }

                        if (detailsVM.ResourceItem == null && detailsVM.Resource != null)
                        {
                            // A null name makes this lifted comparison false, so a null resource
                            // name here still scrolls.
                            if (detailsVM.Resource?.ResourceName?.Length < 20)
                                return;
                        }


                        StartAnimation();
                    }
                }
                else if (container.BindingContext is Resource resource)
                {
                    if (resource != null)
                    {
                        if (resource.ResourceName == null || resource.ResourceName.Length < 20)
                            return;

                        StartAnimation();
                    }
                }
                else if (container.BindingContext is ServicesViewModel serviceVM)
                {
                    if (serviceVM != null)
                    {
                        // A null Resource skips the length check and still reaches StartAnimation.
                        if (serviceVM.Resource != null)
                        {
                            if (serviceVM.Resource.ResourceName == null || serviceVM.Resource.ResourceName.Length < 20)
                                return;
                        }
                    }
                    StartAnimation();
                }
                else if (container.BindingContext is AdminResourceViewModel adminResourceVM)
                {
                    if (adminResourceVM != null)
                    {
                        // A null name skips the length check, so the scroll still starts.
                        if (adminResourceVM.ResourceDetail.ResourceName != null)
                        {
                            if (adminResourceVM.ResourceDetail.ResourceName?.Length < 20)
                                return;
                        }
                    }
                    StartAnimation();
                }
                else if (container.BindingContext is ScanViewModel scanVM)
                {
                    if (scanVM != null)
                    {
                        if (scanVM.Resource.ResourceName != null)
                        {
                            if (scanVM.Resource.ResourceName?.Length < 20)
                                return;
                        }
                    }
                    StartAnimation();
                }
                else if (container.BindingContext is AvailableViewModel availableVM)
                {
                    if (availableVM != null)
                    {
                        if (availableVM.SearchCriteria.Address != null)
                        {
                            if (availableVM.SearchCriteria.Address?.Length < 20)
                                return;
                        }
                    }
                    StartAnimation();
                }
            }
        }

        private void StartAnimation()
        {
            int generation = ++timerGeneration;
            Device.StartTimer(TimeSpan.FromMilliseconds(70), () =>
            {
                if (generation != timerGeneration)
                    return false;
                var container = stack;
                // At 2 units per 70 ms tick, the text moves about 29 units per second.
                container.TranslationX -= 2;
                // Once the offset's magnitude exceeds the layout width, the layout restarts at
                // PageWidth - BookingTimeFrameWidth - 40; for example, 400 - 120 - 40 gives 240,
                // so the text re-enters from the right.
                if (Math.Abs(container.TranslationX) > container.Width)
                {
                    container.TranslationX = PageWidth - BookingTimeFrameWidth - 40;
                }
                return isStartTimer;
            });
        }

        protected override void OnDetachingFrom(StackLayout stackLayout)
        {
            stackLayout.BindingContextChanged -= StackLayout_BindingContextChanged;
            base.OnDetachingFrom(stackLayout);
            // The running timer reads this flag on its next tick and then stops.
            isStartTimer = false;
        }
    }

}
