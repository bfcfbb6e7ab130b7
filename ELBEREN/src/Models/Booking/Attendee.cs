/*
 * Describes one attendee of a booking item. It links the attendee to a role, a contact provider
 * and a user id, and holds nested arrays of app users and visitors; nothing here creates those
 * arrays, so both start null.
 */
using System;

namespace ELBEREN.Models.Booking
{
    public class Attendee
    {
        public string BookingItemAttendeeId { get; set; }
        public bool IsNew { get; set; }
        public string BookingItemId { get; set; }
        public string ForeignSystemContactId { get; set; }

        public string BookingRoleId { get; set; }
        /// <summary>
        /// AttendeeType is a string here, unlike the long used in AttendeeItems.
        /// </summary>
        public string AttendeeType { get; set; }
        public string ContactProviderId { get; set; }
        public string AppUserId { get; set; }
        public DateTime ExpectedTime { get; set; }
        public AppUser[] AppUser { get; set; }
        public bool IsExternal { get; set; }
        public AttendeeVisitor[] AttendeeVisitor { get; set; }
    }
}
