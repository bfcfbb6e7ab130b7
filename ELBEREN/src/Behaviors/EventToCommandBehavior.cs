/*
 * Wires a view event, looked up by name through reflection, to an ICommand. OnAttachedTo builds a
 * delegate of the event's own handler type over OnEvent and subscribes it, and OnDetachingFrom
 * removes that same delegate. The two fields carry the subscription from attach to detach, so
 * EventName has to be set before the behavior is attached.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace ELBEREN.Behaviors
{
    /// <summary>
    /// Runs Command when the attached view raises the event named by EventName. The command gets
    /// CommandParameter when one is set, otherwise the event arguments, passed through
    /// EventArgsConverter when one is given.
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<View>
    {
        /// <summary>
        /// Each bindable property defaults to null; a null Command makes every raised event a
        /// no-op.
        /// </summary>
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior), null);

        /// <summary>
        /// Kept from attach so detach can remove exactly the handler that was added.
        /// </summary>
        private EventInfo eventInfo;
        private Delegate eventHandler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public IValueConverter EventArgsConverter
        {
            get { return (IValueConverter)GetValue(EventArgsConverterProperty); }
            set { SetValue(EventArgsConverterProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // EventName must name a public event of the view's runtime type; when no event
            // matches, eventInfo is null and the next line throws.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            // OnEvent takes (object, object), so CreateDelegate can bind it to any handler type
            // whose sender and argument types are reference types.
            eventHandler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // The null check lets detach run after an attach that never subscribed; clearing both
            // fields lets a later attach start fresh.
            eventInfo?.RemoveEventHandler(bindable, eventHandler);
            eventInfo = null;
            eventHandler = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnEvent(object sender, object eventArgs)
        {
            var command = Command;
            if (command == null)
            {
                return;
            }
            var parameter = CommandParameter;
            // A set CommandParameter always wins; the event arguments and the converter are used
            // only when it is null.
            if (parameter == null)
            {
                var converter = EventArgsConverter;
                parameter = converter == null ? eventArgs : converter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture);
            }
            // When CanExecute refuses, the event is dropped without notice.
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
