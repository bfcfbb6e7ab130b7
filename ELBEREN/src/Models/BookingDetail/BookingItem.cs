/*
 * Detail of one booking item, with its quantity, meeting status and state flags. Several members
 * are typed object, so they hold whatever value is assigned and need a cast or a type check when
 * read. It shares its name with Models.Booking.BookingItem but lives in a separate namespace with
 * different members.
 */
namespace ELBEREN.Models.BookingDetail
{
    public class BookingItem
    {
        public string BookingItemId { get; set; }
        public string BookingId { get; set; }
        public int ResourceQuantity { get; set; }
        public int MeetingStatus { get; set; }
        public object Notes { get; set; }
        public object SpecialRequest { get; set; }
        public object DeliveryResourceLocationId { get; set; }
        public string CreatedBy { get; set; }
        public object ModifiedBy { get; set; }
        public object IsAVCResourceType { get; set; }
        public object CoversMinMax { get; set; }
        public bool IsRescheduled { get; set; }
        public bool IsCurrentlyCancelled { get; set; }
        public bool Accept { get; set; }
        public bool IsProvisinal { get; set; }
        public bool IsConfirmed { get; set; }
    }
}
