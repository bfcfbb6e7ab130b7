/*
 * View model exposing one Item passed at construction, null by default.
 */
namespace ELBEREN
{
    public class ItemDetailViewModel : BaseViewModel
    {
        public Item Item { get; set; }
        public ItemDetailViewModel(Item item = null)
        {
            Item = item;
        }
    }
}
