/*
 * Ties a resource id to the list of add-on categories offered for it.
 */
using System.Collections.Generic;

namespace ELBEREN.Models
{
    public class Addon
    {
        public string ResourceId { get; set; }
        public List<AddOnCategory> AddOnCategories { get; set; }
    }
}
