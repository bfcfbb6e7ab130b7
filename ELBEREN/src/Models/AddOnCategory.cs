/*
 * Groups add-on subcategories under one named category, held as an array of
 * Booking.AddonSubCategory.
 */
namespace ELBEREN.Models
{
    public class AddOnCategory
    {
        public string AddOnCategoryId { get; set; }
        public string AddOnCategoryName { get; set; }
        public Booking.AddonSubCategory[] AddOnSubCategories { get; set; }
    }
}
