/*
 * Plain data holder with identifier, text and description strings.
 */
namespace ELBEREN
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
