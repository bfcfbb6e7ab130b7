/*
 * Records a resource blocked over a time span. It holds the related booking, item, status and busy
 * ids, start and finish times with and without setup and breakdown, and a time zone id. Every
 * member is a plain property with no checks, and nothing here ties BlockedFromTime and
 * BlockedToTime to the start and finish values.
 */
using System;

namespace ELBEREN.Models.Booking
{
    public class BlockedResource
    {
        public string ResourceId { get; set; }

        public DateTime BlockedFromTime { get; set; }

        public DateTime BlockedToTime { get; set; }

        public bool IsNew { get; set; }
        public string BookingItemId { get; set; }
        public string BusyId { get; set; }
        public string BookingId { get; set; }
        public string BookingItemStatusId { get; set; }
        public bool IsBlockedResource { get; set; }
        public DateTime LastActivityDateTime { get; set; }
        public DateTime StartUTC { get; set; }
        public DateTime StartWithSetUpUTC { get; set; }
        public DateTime FinishUTC { get; set; }
        public DateTime FinishWithBreakDownUTC { get; set; }
        public string TimeZoneInfoId { get; set; }
    }
}
