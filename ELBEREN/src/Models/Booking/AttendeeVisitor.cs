/*
 * Pairs a visitor id with a flag that marks the visitor as new.
 */
namespace ELBEREN.Models.Booking
{
    public class AttendeeVisitor
    {
        public string VisitorId { get; set; }
        public bool IsNew { get; set; }
    }
}
