/*
 * Plain data holders for add-ons: an AddOn line item with a quantity and a price, an AddOns
 * wrapper around a list of them, and a category tree in which each AddonCategory holds
 * sub-categories and each sub-category lists its allowed ResourceAddon entries.
 */
using System.Collections.Generic;

namespace ELBEREN.Models.Booking
{
    public class AddOn
    {
        public string BookingItemId { get; set; }
        public string ResourceTypeId { get; set; }
        public string ParentBookingItemId { get; set; }
        public string ResourceTypeName { get; set; }
        public string ResourceName { get; set; }
        public int ResourceQuantity { get; set; }
        /// <summary>
        /// Decimal keeps money amounts exact in base ten; nothing in this class multiplies it by
        /// ResourceQuantity.
        /// </summary>
        public decimal Price { get; set; }
        public string Notes { get; set; }
    }

    public class AddonCategory
    {
        public string AddOnCategoryId { get; set; }
        public string AddOnCategoryName { get; set; }
        public AddonSubCategory[] AddOnSubCategories { get; set; }
    }

    public class AddOns
    {
        public List<AddOn> AddOnItems { get; set; }
    }

    public class AddonSubCategory
    {
        public string SubCategoryId { get; set; }
        public string SubCategory { get; set; }
        public ResourceAddon[] AllowedAddons { get; set; }
    }

    
}
