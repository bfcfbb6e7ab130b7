/*
 * A horizontal StackLayout that exposes a two-way nullable bool Checked, with a default of false.
 * Assigning through the setter raises PropertyChanged and CheckedChanged on every call. Binding
 * updates bypass the setter and raise neither.
 */
using System;

namespace ELBEREN.CustomRenderers
{
    using System;
    using Xamarin.Forms;

    public class ExtendedRadioButtonGroup : StackLayout
    {
        public static BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool?), typeof(CustomCheckBox), false, BindingMode.TwoWay, null, CheckedValueChanged, null, null);

        public ExtendedRadioButtonGroup()
        {
            // Set in the constructor so children are laid out side by side by default.
            Orientation = StackOrientation.Horizontal;
        }

        public bool? Checked
        {
            get { return (bool?)GetValue(CheckedProperty); }
            set
            {
                SetValue(CheckedProperty, value);
                OnPropertyChanged("Checked");
                RaiseCheckedChanged();
            }
        }

        private static void CheckedValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = bindable as CustomCheckBox;
            if (checkBox == null)
                return;
            // Null and false both select checkbox.png, and only true selects checked.png.
            checkBox.Image = (newValue as bool?) == true ? (FileImageSource)"checked.png" : (FileImageSource)"checkbox.png";
        }

        public event EventHandler CheckedChanged;

        private void RaiseCheckedChanged()
        {
            CheckedChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
