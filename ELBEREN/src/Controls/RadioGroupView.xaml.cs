/*
 * Yes/no/no-selection radio control that reports its choice as the nullable bool CheckedStatus:
 * true for yes, false for no, null for no selection. Each button's handler acts only when its
 * button becomes checked, then sets CheckedStatus and unchecks the other two. CheckedStatus is a
 * two-way bindable property whose setter also raises CheckedStatusChanged.
 */
using System;
using ELBEREN.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioGroupView : ContentView
    {
        public string NoSelectionText => GeneralConstants.NO_SELECTION;
        public string YesText => GeneralConstants.YES;
        public string NoText => GeneralConstants.NO;

        public RadioGroupView()
        {
            InitializeComponent();

            // The view is its own binding context, so its bindings resolve against its own
            // properties, such as the three text properties above.
            BindingContext = this;

            notSelected.CheckedChanged += NotSelected_CheckedChanged;
            yesSelection.CheckedChanged += YesSelection_CheckedChanged;
            noSelection.CheckedChanged += NoSelection_CheckedChanged;
        }

        private void NotSelected_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecked events are ignored, so the unchecking of the other two buttons below does
            // not run this logic again.
            if (notSelected.Checked)
            {
                CheckedStatus = null;
                yesSelection.Checked = false;
                noSelection.Checked = false;
            }
        }

        private void YesSelection_CheckedChanged(object sender, EventArgs e)
        {
            if (yesSelection.Checked)
            {
                CheckedStatus = true;
                notSelected.Checked = false;
                noSelection.Checked = false;
            }
        }

        private void NoSelection_CheckedChanged(object sender, EventArgs e)
        {
            if (noSelection.Checked)
            {
                CheckedStatus = false;
                yesSelection.Checked = false;
                notSelected.Checked = false;
            }
        }

        /// <summary>
        /// Null default means no option is chosen until the user or a binding sets one.
        /// </summary>
        public static BindableProperty CheckedStatusProperty = BindableProperty.Create("CheckedStatus", typeof(bool?), typeof(RadioGroupView), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: CheckedStatusValueChanged);

        public bool? CheckedStatus
        {
            get => (bool?)GetValue(CheckedStatusProperty);
            set
            {
                SetValue(CheckedStatusProperty, value);
                OnPropertyChanged("CheckedStatus");
                // Assigning through this setter always raises both notifications, even if the
                // value is unchanged.
                RaiseCheckedStatusChanged();
            }
        }

        private static void CheckedStatusValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public event EventHandler CheckedStatusChanged;
        /// <summary>
        /// The event carries no data; listeners read CheckedStatus.
        /// </summary>
        private void RaiseCheckedStatusChanged() => CheckedStatusChanged?.Invoke(this, EventArgs.Empty);
    }
}
