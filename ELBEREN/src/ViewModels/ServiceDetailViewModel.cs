/*
 * Supplies a service-detail page with fixed captions from GeneralConstants plus two captions built
 * from the selected add-on's quantity and total price. Resource, Addon and BookingDateLongFormat
 * are plain auto-properties that raise no change notification, so they must be set before the page
 * binds. The constructor only stores the API helper.
 */
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Models.AutoAddons;
using ELBEREN.Models.Booking;
using ELBEREN.Services;
using ELBEREN.Utilities;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using System;

namespace ELBEREN.ViewModels
{
    public class ServiceDetailViewModel : BaseViewModel
    {
        
        public string PageTitleText
        {
            get
            {
                // Upper-cased on each read, so the title's casing does not depend on how the
                // constant is stored.
                return GeneralConstants.SERVICE_DETAIL.ToUpper();
            }
        }

        public string SetupBreakdownTimeText
        {
            get
            {
                return GeneralConstants.SETUP_BREAKDOWN_TIME;
            }
        }
        public string StartTimeText
        {
            get
            {
                return GeneralConstants.START_TIME;
            }

        }
        public string EndTimeText
        {
            get
            {
                return GeneralConstants.END_TIME;
            }
        }
        public string QuantityText
        {
            get
            {
                return GeneralConstants.QUANTITY;
            }
        }
        public string NotesText
        {
            get
            {
                return GeneralConstants.NOTES;
            }
        }

        public string BackText
        {
            get
            {
                return GeneralConstants.CAP_BACK;
            }
        }
        public string AddonQuantityText
        {
            get
            {
                // Reads Addon on every get, so it throws NullReferenceException while Addon is
                // null; with Quantity 3 it yields the quantity caption, a colon, a space and 3.
                return string.Format("{0}: {1}", GeneralConstants.QUANTITY, Addon.Quantity);
            }
        }
        public string PriceText
        {
            get
            {
                return GeneralConstants.PRICE + ": " + Addon.TotalPrice;
            }
        }
        public string BookingDateLongFormat { get; set; }


        public Resource Resource { get; set; }

        public ResourceAddon Addon { get; set; }

        /// <summary>
        /// The injected helper is stored in _client, the field all API calls in these view models
        /// go through.
        /// </summary>
        public ServiceDetailViewModel(IApiHelper apiHelper)
        {
            _client = apiHelper;
        }
    }
}
