using ELBEREN.Utilities;
using Xamarin.Forms;

namespace ELBEREN.Views
{
    /// <summary>
    /// The administrator's start page: the HomeMaster menu beside the booking options in a
    /// navigation page.
    /// </summary>
    public class Home : MasterDetailPage
    {
        public Home()
        {
            Master = new HomeMaster();
            Detail = new NavigationPage(new BookingOption()) { Title = GeneralConstants.HOME };
        }
    }
}
