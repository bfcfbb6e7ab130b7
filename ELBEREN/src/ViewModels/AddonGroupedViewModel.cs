/*
 * Groups ResourceAddon items in an observable list labelled with a category and sub-category id
 * and name.
 */
using ELBEREN.Models.Booking;

namespace ELBEREN.ViewModels
{
    public class AddonGroupedViewModel : System.Collections.ObjectModel.ObservableCollection<ResourceAddon>
    {
        public string CategoryId { get; set; }
        public string Category { get; set; }

        public string SubCategoryId { get; set; }
        public string SubCategory { get; set; }
    }
}
