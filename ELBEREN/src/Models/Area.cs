/*
 * Pairs an area id with its display name.
 */
namespace ELBEREN.Models
{
    public class Area
    {
        public string AreaId { get; set; }
        public string Name { get; set; }
    }
}
