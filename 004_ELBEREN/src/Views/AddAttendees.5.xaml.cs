using ELBEREN.ViewModels;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAttendees
    {
    }
}
