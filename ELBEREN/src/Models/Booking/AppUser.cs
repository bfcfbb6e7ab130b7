/*
 * Holds an app user id and a flag that marks the user as new.
 */
namespace ELBEREN.Models.Booking
{
    public class AppUser
    {
        public string AppUserId { get; set; }
        public bool IsNew { get; set; }
    }
}
