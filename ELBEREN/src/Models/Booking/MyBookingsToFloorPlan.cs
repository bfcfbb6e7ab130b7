/*
 * Links a resource id to a booking id and a booking date.
 */
using System;

namespace ELBEREN.Models.Booking
{
    public class MyBookingsToFloorPlan
    {
        public string ResourceId { get; set; }
        public string BookingId { get; set; }
        public DateTime BookingDate { get; set; }
    }
}
