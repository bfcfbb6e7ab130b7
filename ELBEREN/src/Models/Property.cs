/*
 * One property with its region and its GMT time zone as text.
 */
namespace ELBEREN.Models
{
    public class Property
    {
        public string PropertyId { get; set; }
        public string Name { get; set; }
        public string RegionId { get; set; }
        public string RegionName { get; set; }
        public string TimeZoneGMT { get; set; }
    }
}
