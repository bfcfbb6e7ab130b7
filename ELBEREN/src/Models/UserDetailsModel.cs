/*
 * Summarises a user: role, display name, user id, primary property, active flag and a nested
 * AppUserDetails object.
 */
namespace ELBEREN.Models
{
    public class UserDetailsModel
    {
        public AppUserDetails AppUserDetail { get; set; }
        public string RoleId { get; set; }
        public string DisplayName { get; set; }
        public string AppUserId { get; set; }
        public string PrimaryPropertyId { get; set; }
        public bool IsActive { get; set; }
    }
    
}
