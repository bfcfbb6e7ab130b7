/*
 * Asks for a contact's favourite resources at a selected property, filtered by an integer
 * favourite type.
 */
namespace ELBEREN.Models
{
    public class GetFavouriteResourcesRequest
    {
        public string SelectedProperty { get; set; }
        public int FavouriteType { get; set; }
        public string ForeignSystemContactId { get; set; }
    }
}
