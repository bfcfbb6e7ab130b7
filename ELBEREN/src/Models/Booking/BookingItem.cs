/*
 * One line of a booking: a resource with its quantity and price, its place through the booking and
 * parent item ids, location, time zone, layout, covers, attendees, notes and automatic add-on
 * markers. Start and Finish are stored apart from StartWithSetUpTime and FinishWithBreakDownTime,
 * and nothing here keeps the four consistent, so callers must set each one. BookingItemAttendees
 * starts null.
 */
using System;

namespace ELBEREN.Models.Booking
{
    public class BookingItem
    {
        public string BookingItemId { get; set; }

        public string ParentBookingItemId { get; set; }

        public string BookingId { get; set; }

        public string BusyId { get; set; }

        public string ResourceId { get; set; }

        public int ResourceQuantity { get; set; }

        public decimal Price { get; set; }

        public bool IsNew { get; set; }

        public string PropertyId { get; set; }

        public string BookingItemStatusId { get; set; }

        public string PrimaryLocationId { get; set; }

        public string TimeZoneInfoId { get; set; }

        public string AreaId { get; set; }

        public string Layout { get; set; }

        public int Covers { get; set; }

        public bool DisplayOnReaderBoard { get; set; }

        public string UITypeId { get; set; }

        public DateTime Start { get; set; }

        public DateTime Finish { get; set; }

        public DateTime StartWithSetUpTime { get; set; }

        public DateTime FinishWithBreakDownTime { get; set; }

        public string CreatedBy { get; set; }

        public Attendee[] BookingItemAttendees { get; set; }

        public string Notes { get; set; }

        public bool IsAutomaticAddon { get; set; }

        public string AutomaticAddonBookingType { get; set; }

        public int AutomaticAddonId { get; set; }
    }
}
