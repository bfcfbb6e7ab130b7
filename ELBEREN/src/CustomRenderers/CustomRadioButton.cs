/*
 * A button-based radio control. A click sets Checked to true, and the change callback picks
 * RadioChecked.png or RadioUnChecked.png as the button image. A click never clears Checked, so it
 * turns false only when code assigns false.
 */
using System;

namespace ELBEREN.CustomRenderers
{
    using System;
    using ELBEREN.Controls;
    using Xamarin.Forms;

    public class CustomRadioButton : ExtendedButton
    {
        public string ControlId { get; set; }

        public static Xamarin.Forms.BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CustomRadioButton), false, BindingMode.TwoWay, null, CheckedValueChanged, null, null);

        public CustomRadioButton()
        {
            // Set directly because the callback does not run for the default false value.
            Image = (FileImageSource)"RadioUnChecked.png";
            Clicked += (v, o) => {
                Checked = true;
            };
            BackgroundColor = Color.Transparent;
            BorderWidth = 0;
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Start;

            TextColor = Color.Black;
        }
        
        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set
            {
                // CheckedChanged is raised on every assignment here, including a click on an
                // already checked button. Binding updates skip this setter and raise nothing.
                SetValue(CheckedProperty, value);
                OnPropertyChanged("Checked");
                RaiseCheckedChanged();
            }
        }

        private static void CheckedValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var radioButton = (CustomRadioButton)bindable;

            // A null value is shown as unchecked.
            if (newValue == null || !(bool)newValue)
            {
                radioButton.Image = (FileImageSource)"RadioUnChecked.png";
            }
            else
            {
                radioButton.Image = (FileImageSource)"RadioChecked.png";
            }
        }

        public event EventHandler CheckedChanged;

        private void RaiseCheckedChanged()
        {
            CheckedChanged?.Invoke(this, EventArgs.Empty);
         }
    }
}
