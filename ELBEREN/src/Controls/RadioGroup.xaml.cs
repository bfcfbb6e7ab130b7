 /*
  * Builds a group of radio buttons from any list of objects, reading each item's key and title by
  * reflection from the property names in KeyColumn and TitleColumn. Assigning ItemSource rebuilds
  * the buttons, so the column names, Orientation and DefaultCheckedKey must already be set. When a
  * button becomes checked, the handler unchecks the others, records the selection in SelectedId,
  * SelectedTitle and SelectedItem, and raises CheckedStatusChanged.
  */
 using Microsoft.AppCenter.Crashes;
 using System;
 using System.Collections.Generic;
 using System.Reflection;
 using Xamarin.Forms;
 using Xamarin.Forms.Xaml;

namespace ELBEREN.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioGroup : ContentView
    {
        public string KeyColumn { get; set; }

        public string TitleColumn { get; set; }

        public StackOrientation Orientation { private get; set; }

        public object SelectedItem { get; set; }

        public string SelectedId { get; set; }

        public string SelectedTitle { get; set; }

        public string DefaultCheckedKey { get; set; }

        public RadioGroup()
        {
            InitializeComponent();
            BindingContext = this;
        }
        private System.Collections.IList _itemSource;

        public System.Collections.IList ItemSource
        {
            get => _itemSource;
            set
            {
                _itemSource = value;
                // Orientation is applied only here, so changing it later has no effect until
                // ItemSource is assigned again.
                layout.Orientation = Orientation;
                layout.Children.Clear();
                if (_itemSource != null)
                {
                    foreach (var item in _itemSource)
                    {
                        RadioButton button = new RadioButton();
                        button.CheckedChanged += RadioButton_CheckedChanged;

                        button.BindingContext = item;
                        // KeyColumn must name a public property of each item's runtime type; the
                        // lookup runs per item, so the list may mix types that share that property
                        // name.
                        var objKey = item.GetType().GetRuntimeProperty(KeyColumn);
                        // Key values are converted to text; a non-string title value becomes null
                        // through the cast, so such items get a null Text.
                        button.ControlId = objKey.GetValue(item, null)?.ToString();

                        var objValue = item.GetType().GetRuntimeProperty(TitleColumn);
                        button.Text = (objValue.GetValue(item, null) as string);

                        // Keys are compared as strings: with DefaultCheckedKey "2" and items keyed
                        // 1, 2, 3, the second button starts checked and the Selected properties
                        // are filled before any user input. If several items match, the Selected
                        // properties end on the last one.
                        if (button.ControlId == DefaultCheckedKey)
                        {
                            SelectedId = button.ControlId;
                            SelectedTitle = button.Text;
                            SelectedItem = button.BindingContext;
                            button.Checked = true;
                        }

                        layout.Children.Add(button);
                    }
                }
            }
        }

        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {

            try
            {
                var radioBtn = sender as RadioButton;
                if (radioBtn != null)
                {
                    if (radioBtn.Checked)
                    {
                        
                        // Buttons are matched by ControlId rather than by reference, so any button
                        // sharing the checked key stays checked and raises the event too.
                        foreach (var child in layout.Children)
                        {
                            var r = child as RadioButton;
                            if (r != null && r.ControlId != radioBtn.ControlId)
                            {
                                r.Checked = false;
                            }
                            else
                            {
                                SelectedId = r.ControlId;
                                SelectedTitle = r.Text;
                                SelectedItem = r.BindingContext;
                                RaiseCheckedStatusChanged(r, e);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported to App Center and swallowed, so a failure midway can
                // leave the selection partly updated without the caller knowing.
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Handlers receive the newly checked button as sender, and the Selected properties are
        /// already updated when it fires.
        /// </summary>
        public event EventHandler CheckedStatusChanged;
        private void RaiseCheckedStatusChanged(object sender, EventArgs e ) => CheckedStatusChanged?.Invoke(sender, e);
    }
}
