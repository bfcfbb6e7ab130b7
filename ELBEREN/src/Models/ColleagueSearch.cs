/*
 * Pairs an area id with its name for colleague searches.
 */
namespace ELBEREN.Models
{
    public class ColleagueSearch
    {
        public string AreaId { get; set; }
        public string AreaName { get; set; }
    }
}
