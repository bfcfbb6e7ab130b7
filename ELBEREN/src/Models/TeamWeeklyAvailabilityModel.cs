using System.Collections.Generic;

namespace ELBEREN.Models
{
    /// <summary>
    /// A team with its managers and members, as nested in WeeklyAvailabilityResponse.
    /// </summary>
    public class TeamWeeklyAvailabilityModel
    {
        /// <summary>
        /// TeamId
        /// </summary>
        public int TeamId { get; set; }
        /// <summary>
        /// Team Name
        /// </summary>
        public string TeamName { get; set; }
        /// <summary>
        /// ManagerAppUserId
        /// </summary>
        public string ManagerAppUserId { get; set; }  
        /// <summary>
        /// Team Color code
        /// </summary>
        public string TeamColorCode { get; set; }
        public List<TeamDelegateManagerModel> TeamDelegateManager { get; set; }
        /// <summary>
        /// May be null when the server sends no members; check before iterating.
        /// </summary>
        public List<TeamMemberAvailabilityModel> TeamMember { get; set; }
    }
}
