/*
 * A WebView that holds a bindable Uri string and one string callback. RegisterAction replaces any
 * earlier callback, Cleanup clears it, and InvokeAction forwards data to it.
 */
using Xamarin.Forms;
using System;

namespace ELBEREN.CustomRenderers
{
    public class HybridWebView : WebView
    {
        Action<string> action;

        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(propertyName: "Uri", returnType: typeof(string), declaringType: typeof(HybridWebView), defaultValue: default(string));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        public void Cleanup()
        {
            action = null;
        }

        public void InvokeAction(string data)
        {
            // Data is dropped without error when no callback is registered or the data is null.
            if (action == null || data == null)
            {
                return;
            }
            action.Invoke(data);
        }
    }
}
