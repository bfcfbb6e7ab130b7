/*
 * Pairs a booking item id with a resource quantity.
 */
namespace ELBEREN.Models.Booking
{
    public class UpdateServiceItems
    {
        public string BookingItemId { get; set; }
        public int ResourceQuantity { get; set; }
    }
}
