// Stands in for Android.Graphics (+Drawables), Android.Text, Android.Webkit and
// AndroidX.Core.Content as the Android head's renderers and services use them. Nothing is drawn:
// the objects keep the values set on them. A web view keeps its script interfaces, and the host
// makes a script's calls of them (CallFromScript).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Black => new Color(0, 0, 0, 255);
        public static Color White => new Color(255, 255, 255, 255);
        public static Color Transparent => new Color(0, 0, 0, 0);
    }

    [Flags]
    public enum PaintFlags
    {
        UnderlineText = 8
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcIn = 5
        }
    }

    public class Typeface : Java.Lang.Object
    {
        /// <summary>
        /// In this stub the asset is never read, so a missing font file goes unnoticed, whereas
        /// Android throws for it.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface();
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style
        {
            Fill,
            Stroke
        }

        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
        public bool AntiAlias { get; set; }
        public Style PaintStyle { get; private set; }

        public void SetStyle(Style style) => PaintStyle = style;
    }

    public class Path : Java.Lang.Object
    {
        public enum Direction
        {
            Cw,
            Ccw
        }

        public void AddCircle(float x, float y, float radius, Direction dir)
        {
        }
    }

    public class Canvas : Java.Lang.Object
    {
        /// <summary>
        /// Always 1 here, whereas Android returns the save count to pass to RestoreToCount.
        /// </summary>
        public int Save() => 1;

        public bool ClipPath(Path path) => true;

        public void Restore()
        {
        }

        public void DrawPath(Path path, Paint paint)
        {
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public void ClearColorFilter()
        {
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class ShapeDrawable : Drawable
    {
        public Paint Paint { get; } = new Paint();

        public void SetPadding(int left, int top, int right, int bottom)
        {
        }
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers)
        {
            Layers = layers;
        }

        public Drawable[] Layers { get; }

        public void SetLayerInset(int index, int l, int t, int r, int b)
        {
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
        public GravityFlags Gravity { get; set; }
    }
}

namespace Android.Text
{
    public interface IInputFilter
    {
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        public int Max { get; }
    }
}

namespace Android.Text.Format
{
    public static class DateFormat
    {
        /// <summary>The device's short date format: this machine's culture's.</summary>
        public static Java.Text.DateFormat GetDateFormat(Context context) => new Java.Text.DateFormat(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);

        public static Java.Text.DateFormat GetTimeFormat(Context context) => new Java.Text.DateFormat(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
    }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebSettings : Java.Lang.Object
    {
        public string UserAgentString { get; set; } = $"Mozilla/5.0 (Linux; {Android.OS.Build.Model})";
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public class WebView : ViewGroup
    {
        private readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }

        public void LoadUrl(string url) => Url = url;

        /// <summary>
        /// The client is dropped, so OnPageFinished never runs in this stub, unlike on Android,
        /// where it runs after a page loads.
        /// </summary>
        public void SetWebViewClient(WebViewClient client)
        {
        }

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => interfaces[interfaceName] = obj;

        public void RemoveJavascriptInterface(string name) => interfaces.Remove(name);

        /// <summary>
        /// Makes the call that the page's script makes, interfaceName.method(args), of an interface added
        /// to this web view: as on Android, only its methods marked [JavascriptInterface] and exported
        /// under that name can be called.
        /// </summary>
        public void CallFromScript(string interfaceName, string method, params object[] args)
        {
            interfaces.TryGetValue(interfaceName, out var target);
            var exported = target?.GetType().GetMethods().FirstOrDefault(m =>
                m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null && m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == method);
            if (exported == null)
            {
                throw new InvalidOperationException($"Uncaught TypeError: {interfaceName}.{method} is not a function");
            }
            // The method runs on the caller's thread and its exceptions surface unwrapped, whereas
            // Android calls such methods on a background thread of the web view.
            exported.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>
        /// In this stub no script runs and resultCallback is never called, whereas Android passes
        /// the script's result to it.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>A bitmap drawable for a resource id of the app; 0 names no resource.</summary>
        public static Drawable GetDrawable(Context context, int id)
        {
            if (id == 0)
            {
                throw new ArgumentException("No drawable resource has the id 0.", nameof(id));
            }
            // Any non-zero id gives a blank 96 by 96 bitmap, whereas Android throws
            // Resources.NotFoundException for an id it does not have.
            return new BitmapDrawable(context.Resources, new Bitmap(96, 96));
        }
    }
}
