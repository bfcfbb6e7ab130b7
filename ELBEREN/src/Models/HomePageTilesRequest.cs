/*
 * Requests tiles for a list id and locale, with an active filter.
 */
namespace ELBEREN.Models
{
    public class HomePageTilesRequest
    {
        public string ListId { get; set; }
        public string Locale { get; set; }
        public bool IsActive { get; set; }
    }
}
