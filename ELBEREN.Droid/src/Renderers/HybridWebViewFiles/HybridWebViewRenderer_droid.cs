/*
 * Hosts a Xamarin.Forms HybridWebView in an Android WebView and lets page scripts call into C#.
 * When an element is attached, the renderer installs a client that injects an invokeCSharpAction
 * function after each page load. It also registers a JSBridge object under the name jsBridge. The
 * injected function forwards its argument to JSBridge.InvokeAction, which passes it on to the
 * element's InvokeAction.
 */
using System;
using Android.Content;
using Android.Webkit;
using ELBEREN.CustomRenderers;
using ELBEREN.Droid.Renderers.HybridWebViewFiles;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer_droid))]
namespace ELBEREN.Droid.Renderers.HybridWebViewFiles
{
    public class JavascriptWebViewClient : FormsWebViewClient
    {
        string _javascript;

        public JavascriptWebViewClient(HybridWebViewRenderer_droid renderer, string javascript) : base(renderer)
        {
            _javascript = javascript;
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);
            // Injecting after each page finishes loading gives every newly loaded page the
            // function; the result callback is null because nothing is read back.
            view.EvaluateJavascript(_javascript, null);
        }
    }

    public class HybridWebViewRenderer_droid : WebViewRenderer
    {
        Context _context;
        const string JavascriptFunction = "function invokeCSharpAction(data){jsBridge.invokeAction(data);}";

        public HybridWebViewRenderer_droid(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                // The bridge is removed before the old element is cleaned up, so the page can no
                // longer call into it.
                Control.RemoveJavascriptInterface("jsBridge");
                ((HybridWebView)e.OldElement).Cleanup();
            }
            if (e.NewElement != null)
            {
                Control.SetWebViewClient(new JavascriptWebViewClient(this, $"javascript: {JavascriptFunction}"));
                Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");
                // A missing Uri becomes an empty string passed to LoadUrl.
                string uri = ((HybridWebView)Element).Uri ?? String.Empty;
                Control.LoadUrl(uri);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ((HybridWebView)Element).Cleanup();
            }
            base.Dispose(disposing);
        }
    }

    public class JSBridge : Java.Lang.Object
    {
        /// <summary>
        /// A weak reference lets the WebView keep the bridge without keeping the renderer alive.
        /// </summary>
        readonly WeakReference<HybridWebViewRenderer_droid> hybridWebViewRenderer;

        public JSBridge(HybridWebViewRenderer_droid hybridRenderer)
        {
            hybridWebViewRenderer = new WeakReference<HybridWebViewRenderer_droid>(hybridRenderer);
        }

        [Android.Webkit.JavascriptInterface]
        [Java.Interop.Export("invokeAction")]
        public void InvokeAction(string data)
        {
            HybridWebViewRenderer_droid hybridRenderer;

            // If the renderer has already been collected, the call from the page is dropped.
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                ((HybridWebView)hybridRenderer.Element).InvokeAction(data);
            }
        }
    }
}
