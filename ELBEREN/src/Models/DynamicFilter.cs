/*
 * Describes one filterable resource-type attribute: its ids, name, attribute type, current and
 * default values, whether it acts as a filter, its display order, its active and selected states,
 * and the lookup items offered for it.
 */
using System.Collections.Generic;

namespace ELBEREN.Models
{
    public class DynamicFilter
    {
        public string ResourceTypeAttributeId { get; set; }
        public string ResourceTypeId { get; set; }
        public string AttributeName { get; set; }
        public string AttributeTypeID { get; set; }
        public string AttributeValue { get; set; }
        public string AttributeDefaultValue { get; set; }
        public bool IsFilter { get; set; }
        public int AttributeOrderValue { get; set; }
        public bool IsActive { get; set; }
        public bool IsSelected { get; set; }
        public List<FilterLookUpItem> LookUpItem { get; set; }

    }
}
