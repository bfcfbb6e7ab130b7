/*
 * A tappable radio-style view whose icon image and title label, defined in XAML, are driven from
 * code. Checked is a two-way bindable bool. Its change callback swaps the icon between the checked
 * and unchecked images. The setter also raises PropertyChanged and CheckedChanged. A tap only ever
 * sets Checked to true, so the control never unchecks itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioButton : ContentView
    {
        public RadioButton()
        {
            InitializeComponent();

            // Set here because the change callback does not run for the default false value.
            icon.Source = "RadioUnChecked.png";

            if (Device.RuntimePlatform == "Android")
            {
                title.FontFamily = "Fonts/Roboto-Regular.ttf";
            }
        }

        public string ControlId { get; set; }

        private string _text;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                // Text is a plain property, not bindable, so each assignment pushes straight into
                // the label.
                title.Text = _text;
            }
        }

        public static Xamarin.Forms.BindableProperty CheckedProperty = BindableProperty.Create(propertyName: nameof(Checked), returnType: typeof(bool), declaringType: typeof(RadioButton), defaultValue: false, defaultBindingMode: BindingMode.TwoWay, propertyChanged: CheckedValueChanged);

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set
            {
                // Binding updates call SetValue directly and skip this setter, so CheckedChanged
                // fires only for code assignments and taps, even when the value is unchanged.
                SetValue(CheckedProperty, value);
                OnPropertyChanged("Checked");
                RaiseCheckedChanged();
            }
        }

        private static void CheckedValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var radioButton = (RadioButton)bindable;

            // A null value is shown as unchecked.
            if (newValue == null || !(bool)newValue)
            {
                radioButton.icon.Source = "RadioUnChecked.png";
            }
            else
            {
                radioButton.icon.Source = "RadioChecked.png";
            }
        }

        public event EventHandler CheckedChanged;

        private void RaiseCheckedChanged()
        {
            CheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Checked = true;
        }
    }
}
