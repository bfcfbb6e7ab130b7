/*
 * Describes one booking item status: its display and local names, background and text colours,
 * Sequence for ordering, whether it is active, affects availability or is a waitlist status, plus
 * a GuaranteeStatus code and modification time.
 */
using System;

namespace ELBEREN.Models
{
    public class BookingStatusModel
    {
        public string BookingItemStatusId { get; set; }
        public bool IsActive { get; set; }
        public string DisplayName { get; set; }
        public string StatusName { get; set; }
        public bool AffectsAvailability { get; set; }
        public string DisplayColour { get; set; }
        public string TextColour { get; set; }
        public int Sequence { get; set; }
        public int GuaranteeStatus { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string DisplayColorName { get; set; }
        public string LocalDisplayName { get; set; }
        public string LocalStatusName { get; set; }
        public bool IsWaitlist { get; set; }
    }
}
