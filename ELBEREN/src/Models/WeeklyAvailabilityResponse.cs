/*
 * Describes one user's weekly availability: id, display name and profile image file, an int per
 * weekday, and a Team whose TeamMember entries carry the same seven weekday ints alongside its
 * delegate managers.
 */
namespace ELBEREN.Models
{
    public class WeeklyAvailabilityResponse
    {
        public string AppUserId { get; set; }
        public string AppUserDisplayName { get; set; }
        public string AppUserProfileImageFileName { get; set; }

        /// <summary>
        /// Monday - Sunday (0 = Working Day, 1 = Non Working Day)
        /// </summary>
        public int Monday { get; set; }
        public int Tuesday { get; set; }
        public int Wednesday { get; set; }
        public int Thursday { get; set; }
        public int Friday { get; set; }
        public int Saturday { get; set; }
        public int Sunday { get; set; }

        public TeamWeeklyAvailabilityModel Team { get; set; }
    }
}
