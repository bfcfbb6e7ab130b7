/*
 * Wraps an array of attendee rows; the array starts null.
 */
namespace ELBEREN.Models.Booking
{
    public class Attendees
    {
        public AttendeeItems[] AttendeeItems { get; set; }

    }
}
