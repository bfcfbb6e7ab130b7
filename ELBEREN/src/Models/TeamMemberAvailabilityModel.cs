namespace ELBEREN.Models
{
    /// <summary>
    /// One team member's profile plus a working pattern for each weekday.
    /// </summary>
    public class TeamMemberAvailabilityModel
    {
        /// <summary>
        /// TeamId
        /// </summary>
        public int TeamId { get; set; }
        /// <summary>
        /// AppUserId
        /// </summary>
        public string TeamMemberAppUserId { get; set; }
        /// <summary>
        /// FirstName
        /// </summary>
        public string TeamMemberFirstName { get; set; }
        /// <summary>
        /// LastName
        /// </summary>
        public string TeamMemberLastName { get; set; }
        /// <summary>
        /// DisplayName
        /// </summary>
        public string TeamMemberDisplayName { get; set; }
        /// <summary>
        /// JobTitle
        /// </summary>
        public string TeamMemberJobTitle { get; set; }
        /// <summary>
        /// ProfileImageFileName
        /// </summary>
        public string TeamMemberProfileImageFileName { get; set; }

        /// <summary>
        /// EmailAddress
        /// </summary>
        public string TeamMemberEmailAddress { get; set; }
        /// <summary>
        /// PropertyId
        /// </summary>
        public string TeamMemberPropertyId { get; set; }
        /// <summary>
        /// PropertyName
        /// </summary>
        public string TeamMemberPropertyName { get; set; }        
        
        /// <summary>
        /// Monday - Sunday (0 = Working Day, 1 = Non Working Day)
        /// </summary>
        public int Monday { get; set; }
        /// <summary>
        /// Tuesday to Sunday follow the same 0 working, 1 non-working coding as Monday; any other
        /// value has no meaning given here.
        /// </summary>
        public int Tuesday { get; set; }
        public int Wednesday { get; set; }
        public int Thursday { get; set; }
        public int Friday { get; set; }
        public int Saturday { get; set; }
        public int Sunday { get; set; }
    }
}
