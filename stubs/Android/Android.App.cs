// Stands in for Android.App (Activity, Application, the Activity attribute), Android.Views,
// Android.Util and Android.Widget as the Android head uses them. Nothing is drawn: views keep the
// values set on them, a Toast writes its text to standard error, Finish marks the activity finished.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool Exported { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    public class Application : Context
    {
        /// <summary>The application's context.</summary>
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        public Context BaseContext { get; } = new Context();
        public IWindowManager WindowManager { get; } = new Window();
        public bool IsFinishing { get; private set; }

        /// <summary>
        /// In this stub this only sets IsFinishing and no OnPause or later callback runs, whereas
        /// Android goes on to pause, stop and destroy the activity.
        /// </summary>
        public void Finish() => IsFinishing = true;

        /// <summary>Finishes this activity and those below it in its task; this host runs one.</summary>
        public void FinishAffinity() => IsFinishing = true;

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnUserInteraction()
        {
        }

        private sealed class Window : IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public float ScaledDensity { get; set; }

        public void SetTo(DisplayMetrics o)
        {
            Density = o.Density;
            ScaledDensity = o.ScaledDensity;
        }
    }
}

namespace Android.Views
{
    public enum GravityFlags
    {
        Left = 3,
        Right = 5
    }

    public enum LayerType
    {
        None,
        Software,
        Hardware
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// Every display reports the one shared app metrics, which carry only density and scaled
        /// density, both 3 unless set otherwise.
        /// </summary>
        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(Android.Content.Res.Resources.App.DisplayMetrics);
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.App;
        public int Id { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Drawable Background { get; set; }
        public LayerType LayerType { get; private set; }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetLayerType(LayerType layerType, Paint paint) => LayerType = layerType;

        /// <summary>
        /// In this stub only this view's own id matches, so a child's id gives null, whereas
        /// Android also searches the view's descendants.
        /// </summary>
        public View FindViewById(int id) => id == Id ? this : null;
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime) => true;
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }

    public class Toast : Java.Lang.Object
    {
        private string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show() => Console.Error.WriteLine(text);
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
        public Typeface Typeface { get; set; }
        public float TextSize { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public Java.Util.Locale TextLocale { get; set; }
        public Color CurrentTextColor { get; private set; }
        public IInputFilter[] Filters { get; private set; }

        public void SetTextColor(Color color) => CurrentTextColor = color;

        /// <summary>
        /// Ignored in this stub: Text keeps its case, whereas Android shows it in capitals.
        /// </summary>
        public void SetAllCaps(bool allCaps)
        {
        }

        public void SetFilters(IInputFilter[] filters) => Filters = filters;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Color? ColorFilter { get; private set; }

        /// <summary>
        /// The mode is ignored and only the color is kept.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = color;

        public void ClearColorFilter() => ColorFilter = null;
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context)
        {
        }

        public Drawable Divider { get; set; } = new ColorDrawable(Color.Black);
        public int DividerHeight { get; set; } = 1;
    }

    public class SearchView : ViewGroup
    {
        public SearchView(Context context) : base(context)
        {
        }
    }
}
