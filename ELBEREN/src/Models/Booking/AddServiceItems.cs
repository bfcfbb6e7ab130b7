/*
 * Carries the values for one service item to add to a booking: its parent item, resource,
 * quantity, price, and its UTC times both with and without setup and breakdown.
 */
using System;

namespace ELBEREN.Models.Booking
{
    public class AddServiceItems
    {
        public string BookingItemId { get; set; }
        public string ParentBookingItemId { get; set; }
        public int ResourceQuantity { get; set; }
        public decimal Price { get; set; }
        public DateTime StartTimeUTC { get; set; }
        public DateTime FinishTimeUTC { get; set; }
        public DateTime StartWithSetUpTimeUTC { get; set; }
        public DateTime FinishWithBreakDownTimeUTC { get; set; }
        public string ResourceId { get; set; }
    }
}
