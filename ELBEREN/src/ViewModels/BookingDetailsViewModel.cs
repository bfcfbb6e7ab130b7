/*
 * Keeps the injected API helper in _client and exposes one ResourceItem for a booking details
 * view. Setting ResourceDetails raises a change notification, so bound controls refresh.
 */
using ELBEREN.Models.Booking;
using ELBEREN.Services;

namespace ELBEREN.ViewModels
{
    public class BookingDetailsViewModel : BaseViewModel
    {
        public BookingDetailsViewModel(IApiHelper apiHelper)
        {
            this._client = apiHelper;
        }

        private ResourceItem _resourceDetails;
        public ResourceItem ResourceDetails
        {
            get { return _resourceDetails; }
            set
            {
                _resourceDetails = value;
                OnPropertyChanged("ResourceDetails");
            }
        }

    }
}
