/*
 * A booking header for a request: owner, booker, status, type, time zone, times, covers, region
 * and notes, together with lists of booking items and chargebacks. Neither list is created here,
 * so both start null. BookingItems uses this namespace's BookingItem, not the BookingDetail class
 * of the same name.
 */
using System;
using System.Collections.Generic;

namespace ELBEREN.Models.Booking
{
    public class BookingRequest
    {
        public string BookingId { get; set; }

        public string Title { get; set; }

        public bool IsNew { get; set; }

        public string OwnerId { get; set; }

        public string BookerId { get; set; }

        public string BookingStatus { get; set; }

        public string BookingType { get; set; }

        public string BookingTimeZoneInfoId { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string CreatedBy { get; set; }

        public int Covers { get; set; }

        public string RegionId { get; set; }

        public string UITypeId { get; set; }

        public string Notes { get; set; }

        public IList<BookingItem> BookingItems { get; set; }
        public IList<BookingChargeback> Chargebacks { get; set; }
    }
}
