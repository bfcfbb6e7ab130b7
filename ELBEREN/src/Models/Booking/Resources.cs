/*
 * Wraps an array of resource items; the array starts null.
 */
namespace ELBEREN.Models.Booking
{
    public class Resources
    {
        public ResourceItem[] ResourceItems { get; set; }
    }
}
