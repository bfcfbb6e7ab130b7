/*
 * A Picker with an extra bindable string Image that defaults to an empty string. Nothing here
 * reads it, so it only carries a value.
 */
using Xamarin.Forms;

namespace ELBEREN.CustomRenderers
{
    using Xamarin.Forms;

    public class CustomPicker : Picker
    {
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(
            propertyName: "Image",
            returnType: typeof(string),
            declaringType: typeof(CustomPicker),
            defaultValue: string.Empty
            );

        public string Image
        {

            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }
}
