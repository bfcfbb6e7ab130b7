/*
 * A booking summary holding ids, reference number, a processed flag with an error code, dates,
 * type, status, and nested add-on, attendee and resource wrappers. No member is computed. Until
 * they are assigned, the wrappers and strings are null and the dates are DateTime.MinValue.
 */
using System;

namespace ELBEREN.Models.Booking
{
    public class Booking
    {
        public string BookingId { get; set; }

        public string ReferenceNumber { get; set; }

        public bool WasBookingProcessed { get; set; }
        public int ErrorCode { get; set; }

        public AddOns AddOns { get; set; }

        public Attendees Attendees { get; set; }

        public DateTime BookingDate { get; set; }

        public string BookingStatus { get; set; }

        public string BookingType { get; set; }

        public string BookingTypeId { get; set; }

        public bool ClearExistingAttachment { get; set; }

        public long Covers { get; set; }

        public string CreatedBy { get; set; }

        public DateTime EndTime { get; set; }

        public long Id { get; set; }

        public bool IsPrivate { get; set; }

        public string Notes { get; set; }

        public Resources Resources { get; set; }

        public string SpecialRequest { get; set; }

        public DateTime StartTime { get; set; }

        public string Title { get; set; }
    }
}
