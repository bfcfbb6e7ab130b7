/*
 * Basic details of the primary property: id, name, GMT time zone text, an active flag and a time
 * display flag.
 */
namespace ELBEREN.Models
{
    public class PrimaryPropertyDetails
    {
        public string PropertyId { get; set; }
        public string Name { get; set; }
        public string TimeZoneGMT { get; set; }
        public bool IsActive { get; set; }
        public bool TimeDisplay { get; set; }
    }
}
