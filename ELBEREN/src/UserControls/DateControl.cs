/*
 * A date header control that copies bindable property values onto child views held in public
 * fields. Two groups of properties drive two refresh paths: the range text and its color go
 * through UpdateData, while the date text and both button colors go through UpdateDateText, which
 * also re-tints the calendar and arrow icons. Both paths write the same label's text, so whichever
 * group changed last decides what it shows. The child fields must be assigned before a property
 * changes, because each refresh skips any view that is still null.
 */
using ELBEREN.Utilities;
using Xamarin.Forms;

namespace ELBEREN.UserControls
{
    public class DateControl : DockPanel
    {
        /// <summary>
        /// These child views are assigned from outside the class; until they are set, every refresh
        /// leaves them untouched rather than failing.
        /// </summary>
        public StackLayout Ins_LayoutBody;
        public Grid Ins_ArrowMainLayout;
        public Image Ins_RightArrowButton;
        public Image Ins_LeftArrowButton;
        public Label Ins_DateLabel;

        /// <summary>
        /// Receives a tinted calendar image each time UpdateDateText runs.
        /// </summary>
        public ImageButton CalendarButton;

        /// <summary>
        /// These members forward to the inherited layout properties, so assigning them through a
        /// DateControl reference reaches the base bindable properties.
        /// </summary>
        public new double HeightRequest { get { return base.HeightRequest; } set { base.HeightRequest = value; } }
        public new LayoutOptions HorizontalOptions { get { return base.HorizontalOptions; } set { base.HorizontalOptions = value; } }
        public new LayoutOptions VerticalOptions { get { return base.VerticalOptions; } set { base.VerticalOptions = value; } }

        #region Properties

        #region BackButtonCommand

        /// <summary>
        /// Defaults to null and uses two-way binding by default, so a binding can write a new
        /// command back to its source.
        /// </summary>
        public static readonly BindableProperty BackButtonCommandProperty = BindableProperty.Create(nameof(BackButtonCommand), typeof(Command), typeof(DateControl), null, BindingMode.TwoWay);

        public Command BackButtonCommand
        {
            get { return (Command)GetValue(BackButtonCommandProperty); }
            set { SetValue(BackButtonCommandProperty, value); }
        }
        #endregion

        #region NextButtonCommand

        public static readonly BindableProperty NextButtonCommandProperty = BindableProperty.Create(nameof(NextButtonCommand), typeof(Command), typeof(DateControl), null, BindingMode.TwoWay);

        public Command NextButtonCommand
        {
            get { return (Command)GetValue(NextButtonCommandProperty); }
            set { SetValue(NextButtonCommandProperty, value); }
        }
        #endregion

        #region DateRangeTextColor

        /// <summary>
        /// A change here re-runs UpdateData, which sets both the label color and the range text; a
        /// property callback fires only when the value actually changes, so the Black default alone
        /// never reaches the label.
        /// </summary>
        public static readonly BindableProperty DateRangeTextColorProperty = BindableProperty.Create(
           propertyName: nameof(DateRangeTextColor), returnType: typeof(Color), declaringType: typeof(DateControl),
            defaultValue: Color.Black, propertyChanged: OnExtendedSuggestionViewPropertyChanged);

        public Color DateRangeTextColor
        {
            get { return (Color)GetValue(DateRangeTextColorProperty); }
            set { SetValue(DateRangeTextColorProperty, value); }
        }

        #endregion

        #region ButtonsColor

        /// <summary>
        /// Any change re-tints all three icons from this color, and the date label's text is
        /// rewritten as well.
        /// </summary>
        public static readonly BindableProperty ButtonsColorProperty = BindableProperty.Create(
           propertyName: nameof(ButtonsColor), returnType: typeof(Color), declaringType: typeof(DateControl),
            defaultValue: Color.Black, propertyChanged: OnDateTextPropertyChanged);

        public Color ButtonsColor
        {
            get { return (Color)GetValue(ButtonsColorProperty); }
            set
            {
                SetValue(ButtonsColorProperty, value);
            }
        }
        #endregion

        #region ButtonsTextColor

        /// <summary>
        /// Shares the UpdateDateText callback, so changing it also rewrites the label with DateText
        /// and re-tints the icons.
        /// </summary>
        public static readonly BindableProperty ButtonsTextColorProperty = BindableProperty.Create(
           propertyName: nameof(ButtonsTextColor), returnType: typeof(Color), declaringType: typeof(DateControl),
            defaultValue: Color.Black, propertyChanged: OnDateTextPropertyChanged);

        public Color ButtonsTextColor
        {
            get { return (Color)GetValue(ButtonsTextColorProperty); }
            set
            {
                SetValue(ButtonsTextColorProperty, value);
            }
        }
        #endregion

        #region DateRangeText

        /// <summary>
        /// Writing this overwrites whatever DateText put in the label, and the reverse also holds.
        /// </summary>
        public static readonly BindableProperty DateRangeTextProperty = BindableProperty.Create(
           propertyName: nameof(DateRangeText), returnType: typeof(string), declaringType: typeof(DateControl),
            defaultValue: string.Empty, propertyChanged: OnExtendedSuggestionViewPropertyChanged);

        public string DateRangeText
        {
            get { return (string)GetValue(DateRangeTextProperty); }
            set { SetValue(DateRangeTextProperty, value); }
        }

        #endregion

        #region DateText

        public static readonly BindableProperty DateTextProperty = BindableProperty.Create(
           propertyName: nameof(DateText), returnType: typeof(string), declaringType: typeof(DateControl),
            defaultValue: string.Empty, propertyChanged: OnDateTextPropertyChanged);

        public string DateText
        {
            get { return (string)GetValue(DateTextProperty); }
            set
            {
                SetValue(DateTextProperty, value);
            }
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// The cast holds because this callback is only registered on properties declared by
        /// DateControl.
        /// </summary>
        static void OnExtendedSuggestionViewPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (DateControl)bindable;
            control.UpdateData();
        }

        private static void OnDateTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (DateControl)bindable;
            control.UpdateDateText();
        }

        /// <summary>
        /// Leaves the icons alone, so a change to the range text or its color never re-tints them.
        /// </summary>
        private void UpdateData()
        {
            if (Ins_DateLabel != null)
            {
                Ins_DateLabel.TextColor = DateRangeTextColor;
                Ins_DateLabel.Text = DateRangeText;
            }
        }

        /// <summary>
        /// Each target is checked separately, so a missing arrow or button does not stop the others
        /// from updating.
        /// </summary>
        private void UpdateDateText()
        {
            if (Ins_DateLabel != null)
            {
                Ins_DateLabel.Text = DateText;
            }

            if (CalendarButton != null)
            {
                // ToHex gives an ARGB string, for example Color.Black becomes "#FF000000", which
                // is passed with the file name to build the tinted image.
                CalendarButton.Source = ImageHelper.GetTintedImage("whitecalendaricon.png", ButtonsColor.ToHex());
            }

            if (Ins_LeftArrowButton != null)
            {
                Ins_LeftArrowButton.Source = ImageHelper.GetTintedImage("leftarrow.png", ButtonsColor.ToHex());
            }
            if (Ins_RightArrowButton != null)
            {
                Ins_RightArrowButton.Source = ImageHelper.GetTintedImage("rightarrow.png", ButtonsColor.ToHex());
            }
        }

        #endregion
    }
}
