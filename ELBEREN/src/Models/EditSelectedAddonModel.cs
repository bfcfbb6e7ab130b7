/*
 * Pairs a resource type id with a decimal price for an add-on being edited.
 */
namespace ELBEREN.Models
{
    public class EditSelectedAddonModel
    {
        public string ResourceTypeId { get; set; }
        public decimal Price { get; set; }
    }
}
