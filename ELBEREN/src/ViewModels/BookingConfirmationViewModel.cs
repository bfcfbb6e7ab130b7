/*
 * Holds the values that a booking or cancellation confirmation screen binds to. The caption
 * properties return fixed GeneralConstants strings. The resource, date, time, message and
 * reference properties are plain auto-properties filled in by whoever creates the view model, and
 * they raise no change notification, so they must be set before the view reads them. IsBooking is
 * derived from IsCancellation, so only one flag needs setting to choose the layout.
 */
using System;
using ELBEREN;
using ELBEREN.Services;
using ELBEREN.Utilities;
using ELBEREN.Views;
using Xamarin.Forms;
using ELBEREN.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace ELBEREN.ViewModels
{
    public class BookingConfirmationViewModel : BaseViewModel
    {
        public string BookingDateLongFormat { get; set; }
        public string PageTitleText
        {
            get { return GeneralConstants.CAP_CONFIRMATION; }
        }
        public string ThankYouText
        {
            get { return GeneralConstants.CAP_THANK_YOU; }
        }
        public string YourBookingReferenceIdText
        {
            get { return GeneralConstants.YOUR_BOOKING_REFERENCE_ID; }
        }
        public string CancelBookingText
        {
            get { return GeneralConstants.CAP_CANCEL_BOOKING; }

        }
        public string HomeText
        {
            get { return GeneralConstants.CAP_HOME; }
        }
        public string BookText
        {
            get { return GeneralConstants.BOOK; }
        }
        public string ResourceName { get; set; }
        public string ResourceAddress { get; set; }
        public DateTime BookingDate { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public string ConfirmationMessage { get; set; }
        public string ConfirmationDetailMessage { get; set; }
        public string BookingReferenceNumber { get; set; }
        public bool IsCancellation { get; set; }
        /// <summary>
        /// Always the opposite of IsCancellation, so the view can bind one section to each flag
        /// without both being visible at once.
        /// </summary>
        public bool IsBooking { get { return !IsCancellation; } }

        public BookingConfirmationViewModel()
        {
            // Copies the shared resource label once at construction, so a later change to
            // Shared.Instance.ResourceLabel does not reach this instance.
            ResourceTypeLabel = Shared.Instance.ResourceLabel;
        }

        public bool IsAuth { get; set; }

        /// <summary>
        /// Assigning this public field directly skips the change notification; only the property
        /// below raises it.
        /// </summary>
        public bool _IsCancelBookingBtnVisible;
        public bool IsCancelBookingBtnVisible
        {
            get { return _IsCancelBookingBtnVisible; }
            set
            {
                _IsCancelBookingBtnVisible = value;
                OnPropertyChanged("IsCancelBookingBtnVisible");
            }
        }

        public string StartTimeUpdated { get; set; }
        public string EndTimeUpdated { get; set; }
    }
}
