/*
 * One neighbourhood with an integer id, display name, area, property and active flag.
 */
namespace ELBEREN.Models
{
    public class Neighborhood
    {
        public int NeighbourhoodId { get; set; }
        public string DisplayName { get; set; }
        public  string AreaId { get; set; }
        public  bool IsActive { get; set; }
        public string PropertyId { get; set; }
    }
}
