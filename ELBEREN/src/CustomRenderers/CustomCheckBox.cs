/*
 * A borderless, transparent button that works as a checkbox. Each click flips Checked, and the
 * change callback swaps the button image between checkbox.png and checked.png. Assigning through
 * the setter also raises PropertyChanged and CheckedChanged.
 */
using System;

namespace ELBEREN.CustomRenderers
{
    using System;
    using Xamarin.Forms;

    public class CustomCheckBox : ExtendedButton
    {
        public string ControlId { get; set; }
        public static Xamarin.Forms.BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CustomCheckBox), false, BindingMode.TwoWay, null, CheckedValueChanged, null, null);
        public CustomCheckBox()
        {
            // Set directly because the callback does not run for the default false value.
            Image = (FileImageSource)"checkbox.png";
            Clicked += (v, o) => { Checked = !Checked; };
            BackgroundColor = Color.Transparent;
            BorderWidth = 0;
            TextColor = Color.Black;
        }
        
        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set
            {
                // Binding updates bypass this setter, so CheckedChanged is raised only on code
                // assignments and clicks, and even when the value did not change.
                SetValue(CheckedProperty, value);
                OnPropertyChanged("Checked");
                RaiseCheckedChanged();
            }
        }

        private static void CheckedValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = (CustomCheckBox)bindable;
            checkBox.Image = (bool)newValue ? (FileImageSource)"checked.png" : (FileImageSource)"checkbox.png";
        }

        public event EventHandler CheckedChanged;

        private void RaiseCheckedChanged()
        {
            CheckedChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
