/*
 * Lists the add-on categories for one property and resource.
 */
namespace ELBEREN.Models.Booking
{
    public class Service
    {
        public string PropertyId { get; set; }

        public string ResourceId { get; set; }

        public AddOnCategory[] AddOnCategories { get; set; }
    }
}
