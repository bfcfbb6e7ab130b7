/*
 * Sends one attribute filter: its data type name, attribute id and chosen value as text.
 */
namespace ELBEREN.Models
{
    public class DynamicFilterCriteria
    {
        public string AttributeDataTypeName { get; set; }
        public string ResourceTypeAttributeId { get; set; }
        public string AttributeValue { get; set; }
    }
}
