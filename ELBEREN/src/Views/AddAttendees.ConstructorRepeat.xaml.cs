/*
 * Constructs a content page whose layout is loaded from its XAML, compiled ahead of time.
 */
using ELBEREN.Models;
using ELBEREN.ViewModels;
using ELBEREN.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAttendees : ContentPage
    {
        public AddAttendees()
        {
            // Builds the XAML-declared elements, which stay null until this runs.
            InitializeComponent();
        }
    }
}
