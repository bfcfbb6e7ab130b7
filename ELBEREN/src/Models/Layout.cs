/*
 * One layout attribute of a resource type, with its name, extra value and culture-specific name.
 */
namespace ELBEREN.Models
{
    public class Layout
    {
        public string ResourceTypeAttributeId { get; set; }
        public string AttributeName { get; set; }
        public string AttributeExtraValue { get; set; }
        public string NameByCulture { get; set; }
    }
}
