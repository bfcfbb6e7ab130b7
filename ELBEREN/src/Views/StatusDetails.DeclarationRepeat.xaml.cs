using Newtonsoft.Json;
using ELBEREN.Common;
using ELBEREN.Resources;
using ELBEREN.Utilities;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusDetails : ContentPage
    {
    }
}
