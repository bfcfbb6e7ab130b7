/*
 * Describes one delegate manager of a team: the team id plus the manager's user id, display name,
 * job title and profile image file name.
 */
namespace ELBEREN.Models
{
    public class TeamDelegateManagerModel
    {
        public int TeamId { get; set; }
        public string DelegateManagerAppUserId { get; set; }
        public string DelegateManagerDisplayName { get; set; }
        public string DelegateManagerJobTitle { get; set; }
        public string DelegateManagerProfileImageFileName { get; set; }
    }
}
