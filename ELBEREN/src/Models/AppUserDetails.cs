/*
 * Holds a user's language preference, primary email, and default area, neighbourhood and
 * resource-type ids.
 */
namespace ELBEREN.Models
{
    public class AppUserDetails
    {
        public string LanguagePreference { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public string DefaultAreaId { get; set; }
        public string DefaultResourceTypeId { get; set; }
        /// <summary>
        /// Nullable, so a user with no default neighbourhood holds null, which stays distinct from
        /// an id of 0.
        /// </summary>
        public int? DefaultNeighbourhoodId { get; set; }
        public string DefaultRoomResourceTypeId { get; set; }
        public string DefaultDeskResourceTypeId { get; set; }

    }
}
