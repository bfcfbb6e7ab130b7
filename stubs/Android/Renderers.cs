// Stands in for the renderer base classes of Xamarin.Forms.Platform.Android that the Android head's
// renderers derive from, FormsWebViewClient, ColorExtensions and the Platform that creates the
// renderers: as Android's platform does for the elements of a page it shows, the head's renderer
// registered for an element gets it (SetElement), with a native control that draws nothing.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Widget;
using AColor = Android.Graphics.Color;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        private static readonly ConditionalWeakTable<Element, IVisualElementRenderer> renderers = new ConditionalWeakTable<Element, IVisualElementRenderer>();

        /// <summary>The renderer created for the element; null if it has none.</summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element) => renderers.TryGetValue(element, out var renderer) ? renderer : null;

        /// <summary>
        /// Creates the renderers of the element, of everything inside it and of what is added to it
        /// later, once each: for an element whose type Registrar holds a renderer for.
        /// </summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            if (!renderers.TryGetValue(element, out _))
            {
                element.DescendantAdded += (sender, e) => Create(e.Element, context);
                CreateAll(element, context);
            }
            return GetRenderer(element);
        }

        private static void CreateAll(Element element, Context context)
        {
            Create(element, context);
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                CreateAll(child, context);
            }
        }

        private static void Create(Element element, Context context)
        {
            if (renderers.TryGetValue(element, out _))
            {
                return;
            }
            var type = Internals.Registrar.Registered.GetHandlerType(element.GetType());
            // An element whose type has no registered renderer gets null here, where Xamarin.Forms
            // falls back to a default renderer.
            var renderer = element is VisualElement && type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type)
                ? (IVisualElementRenderer)(type.GetConstructor(new[] { typeof(Context) }) != null ? Activator.CreateInstance(type, context) : Activator.CreateInstance(type))
                : null;
            renderers.Add(element, renderer);
            renderer?.SetElement((VisualElement)element);
        }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        /// <summary>
        /// Does nothing in this stub, unlike Xamarin.Forms, whose base method also raises the
        /// renderer's ElementChanged event for its subscribers.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            // This stub creates the native control itself when the first element arrives, calling
            // TNativeView's constructor that takes a Context; in Xamarin.Forms, Control stays null
            // until the renderer sets a native control.
            if (Control == null && e.NewElement != null)
            {
                Control = (TNativeView)Activator.CreateInstance(typeof(TNativeView), Context);
            }
            base.OnElementChanged(e);
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        public ButtonRenderer() : base(Forms.Context)
        {
        }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        public DatePickerRenderer(Context context) : base(context)
        {
        }

        public DatePickerRenderer() : base(Forms.Context)
        {
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, EditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }

        public EditorRenderer() : base(Forms.Context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        public EntryRenderer() : base(Forms.Context)
        {
        }
    }

    public class ImageRenderer : ViewRenderer<Image, ImageView>
    {
        public ImageRenderer(Context context) : base(context)
        {
        }

        public ImageRenderer() : base(Forms.Context)
        {
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        public LabelRenderer() : base(Forms.Context)
        {
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        public PickerRenderer() : base(Forms.Context)
        {
        }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, SearchView>
    {
        public SearchBarRenderer(Context context) : base(context)
        {
        }

        public SearchBarRenderer() : base(Forms.Context)
        {
        }
    }

    public class TableViewRenderer : ViewRenderer<TableView, global::Android.Widget.ListView>
    {
        public TableViewRenderer(Context context) : base(context)
        {
        }

        public TableViewRenderer() : base(Forms.Context)
        {
        }
    }

    public class TimePickerRenderer : ViewRenderer<TimePicker, EditText>
    {
        public TimePickerRenderer(Context context) : base(context)
        {
        }

        public TimePickerRenderer() : base(Forms.Context)
        {
        }
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        public WebViewRenderer() : base(Forms.Context)
        {
        }
    }

    public class FormsWebViewClient : global::Android.Webkit.WebViewClient
    {
        /// <summary>
        /// The renderer is ignored in this stub; Xamarin.Forms' client keeps it to report page
        /// loading and navigation back to the WebView element.
        /// </summary>
        public FormsWebViewClient(WebViewRenderer renderer)
        {
        }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
    }
}
