/*
 * A flat attendee row with user id, email, name, attendee type, property and resource names, and
 * role, with no logic.
 */
namespace ELBEREN.Models.Booking
{
    public class AttendeeItems
    {
        public string AppUserId { get; set; }

        /// <summary>
        /// AttendeeType is a long here, while Attendee stores it as a string.
        /// </summary>
        public long AttendeeType { get; set; }

        public string EmailAddress { get; set; }

        public bool IsExternal { get; set; }

        public string Name { get; set; }

        public string PropertyName { get; set; }

        public string ResourceId { get; set; }

        public string ResourceName { get; set; }

        public string BookingRole { get; set; }
    }
}
