/*
 * Reports a booking id, its reference number and whether the booking was processed.
 */
namespace ELBEREN.Models.Booking
{
    public class BookingResponse
    {
        public string BookingId { get; set; }

        public string ReferenceNumber { get; set; }

        public bool WasBookingProcessed { get; set; }
    }
}
