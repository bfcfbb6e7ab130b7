/*
 * Groups a list of bookings under one booking date.
 */
using System;
using System.Collections.Generic;

namespace ELBEREN.Models.Booking
{
    public class BookingList
    {
        public DateTime BookingDate { get; set; }

        public List<Booking> Bookings { get; set; }
    }
}
