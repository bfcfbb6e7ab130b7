// Stands in for ZXing.Net.Mobile's default scanner overlay: the two hint texts and a flash button.
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingDefaultOverlay : Grid
    {
        private readonly Label top = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Start };
        private readonly Label bottom = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.End };
        private readonly Button flash = new Button { Text = "Flash", IsVisible = false, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };

        /// <summary>
        /// All three children share one cell here; ZXing.Net.Mobile's overlay sets them in rows
        /// around a red scan line.
        /// </summary>
        public ZXingDefaultOverlay()
        {
            flash.Clicked += (sender, e) => FlashButtonClicked?.Invoke(this, e);
            Children.Add(top);
            Children.Add(bottom);
            Children.Add(flash);
        }

        public event EventHandler FlashButtonClicked;

        public string TopText
        {
            get => top.Text;
            set => top.Text = value;
        }

        public string BottomText
        {
            get => bottom.Text;
            set => bottom.Text = value;
        }

        public bool ShowFlashButton
        {
            get => flash.IsVisible;
            set => flash.IsVisible = value;
        }
    }
}
