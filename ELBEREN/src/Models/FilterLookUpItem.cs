/*
 * One lookup option: a list item id and its name.
 */
namespace ELBEREN.Models
{
    public class FilterLookUpItem
    {
        public string ListItemId { get; set; }
        public string Name { get; set; }
    }
}
