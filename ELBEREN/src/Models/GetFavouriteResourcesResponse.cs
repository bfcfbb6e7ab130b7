/*
 * Holds one favourites record returned for a contact: its ids, property, resource type and area,
 * version, resource ids as one string, favourite type and neighbourhood. The nullable flags let a
 * missing value stay null instead of false. DepartmentId and IsDeliveredAndRetrieved are typed
 * object, so they accept any value, and readers must check the type before using them.
 */
using System;

namespace ELBEREN.Models
{
    public class GetFavouriteResourcesResponse
    {
        public string UserFavouritesId { get; set; }
        public string ForeignSystemContactId { get; set; }
        public string PropertyId { get; set; }
        public string ResourceTypeId { get; set; }
        public int Version { get; set; }
        public string ResourceIds { get; set; }
        public int FavouriteType { get; set; }
        public object DepartmentId { get; set; }
        public string AreaId { get; set; }
        public bool? IsCancelled { get; set; }
        public bool? IsDeletedfromDb { get; set; }
        public bool? IsInternal { get; set; }
        public bool? IsExternal { get; set; }
        public object IsDeliveredAndRetrieved { get; set; }
        public bool IsNew { get; set; }
        public int? NeighbourhoodId { get; set; }
    }
}
