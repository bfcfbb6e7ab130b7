/*
 * A Label with a bindable IsUnderlined flag that defaults to false. The flag is only stored here,
 * and nothing in this class draws an underline.
 */
using Xamarin.Forms;

namespace ELBEREN.CustomRenderers
{
    public class ExtendedLabel : Label
    {
        public static readonly BindableProperty IsUnderlinedProperty = BindableProperty.Create(propertyName: "IsUnderlined", returnType: typeof(bool), declaringType: typeof(ExtendedLabel), defaultValue: false);

        public bool IsUnderlined
        {
            get { return (bool)GetValue(IsUnderlinedProperty); }
            set { SetValue(IsUnderlinedProperty, value); }
        }
    }
}
