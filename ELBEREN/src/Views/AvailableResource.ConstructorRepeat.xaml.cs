/*
 * Defines a Xamarin.Forms page whose constructor only builds its layout from the XAML compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using ELBEREN.ViewModels;
using Unity;
using ELBEREN.Services;
using ELBEREN.Models;
using Xamarin.Essentials;
using CommonServiceLocator;
using FFImageLoading.Svg.Forms;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvailableResource : ContentPage
    {
        public AvailableResource()
        {
            // Must run first, since fields for named XAML elements stay null until it does.
            InitializeComponent();
        }
    }
}
