/*
 * Repeats Booking's fields and adds an array of bookings with a long total. Unlike in Booking,
 * StartTime and EndTime are strings here, so they hold text and not DateTime values. Bookings and
 * the nested wrappers start null.
 */
namespace ELBEREN.Models.Booking
{
    public class MyBookings
    {
        public Booking[] Bookings { get; set; }
        public long Total { get; set; }
        public AddOns AddOns { get; set; }
        public Attendees Attendees { get; set; }
        public System.DateTime BookingDate { get; set; }
        public string BookingStatus { get; set; }
        public string BookingType { get; set; }
        public string BookingTypeId { get; set; }
        public bool ClearExistingAttachment { get; set; }
        public long Covers { get; set; }
        public string CreatedBy { get; set; }
        public string EndTime { get; set; }
        public long Id { get; set; }
        public bool IsPrivate { get; set; }
        public string Notes { get; set; }
        public Resources Resources { get; set; }
        public string SpecialRequest { get; set; }
        public string StartTime { get; set; }
        public string Title { get; set; }
    }
}
