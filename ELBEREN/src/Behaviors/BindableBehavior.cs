/*
 * Behavior base that keeps its own BindingContext in step with the element it is attached to, so
 * bindings set on the behavior resolve against that element's context. Attaching stores the
 * element, copies any existing context and subscribes to context changes; detaching unsubscribes.
 */
using Xamarin.Forms;

namespace ELBEREN.Behaviors
{
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {

        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            // A null context is not copied, and the subscription below picks up one assigned
            // later.
            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.BindingContextChanged -= OnBindingContextChanged;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }

        /// <summary>
        /// Event adapter that routes the element's context change into the override above.
        /// </summary>
        void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }
    }
}
