/*
 * One page of bookings, with a total count kept apart from the list's own count.
 */
using System.Collections.Generic;

namespace ELBEREN.Models.Booking
{
    public class BookingDetailResponse
    {
        public List<Booking> Bookings { get; set; }
        public int Total { get; set; }
    }
}
