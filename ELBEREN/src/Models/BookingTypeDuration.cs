/*
 * Carries min and max integers for one booking type, with its name and an IsActive held as a
 * string.
 */
namespace ELBEREN.Models
{
    public class BookingTypeDuration
    {
        public string BookingTypeId { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public string IsActive { get; set; }
        public string BookingTypeName { get; set; }

    }
}
