/*
 * Identifies a resource by resource, property and area id, with its setup/breakdown value and
 * attribute extra value kept as strings.
 */
namespace ELBEREN.Models.Scan
{
    public class SmartToBookResource
    {
        public string ResourceId { get; set; }
        public string PropertyId { get; set; }
        public string AreaId { get; set; }
        public string SetupBreakdownValue { get; set; }
        public string AttributeExtraValue { get; set; }
    }
}
