/*
 * An update to a booking's title and notes, carrying service items and chargebacks. ServiceItems
 * is a non-generic ArrayList, so it accepts elements of any type, which must be cast when read.
 */
using System.Collections;
using System.Collections.Generic;

namespace ELBEREN.Models.Booking
{
    public class UpdateServiceItem
    {
        public string BookingId { get; set; }

        public string Title { get; set; }

        public string Notes { get; set; }
        public string UserId { get; set; }
        public string UITypeId { get; set; }
        public ArrayList ServiceItems { get; set; }
        public List<BookingChargeback> Chargebacks { get; set; }
    }
}
