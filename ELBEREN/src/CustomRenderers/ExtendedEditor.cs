/*
 * An Editor with a bindable MaxLength that defaults to int.MaxValue, so it sets no practical limit
 * unless assigned. Nothing in this class enforces it.
 */
using Xamarin.Forms;

namespace ELBEREN.CustomRenderers
{
    public class ExtendedEditor : Editor
    {
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(
            propertyName: "MaxLength",
            returnType: typeof(int),
            declaringType: typeof(ExtendedEntry),
            defaultValue: int.MaxValue);

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
    }
}
