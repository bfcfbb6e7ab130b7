/*
 * Names a booking item and flags whether it is cancelled.
 */
namespace ELBEREN.Models.Booking
{
    public class RemoveServiceItems
    {
        public string BookingItemId { get; set; }
        public bool IsCancelled { get; set; }
    }
}
