/*
 * Holds sign-in input: user name, password and the CheckForAD flag.
 */
namespace ELBEREN.Models
{
    public class UserLogin
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public bool CheckForAD { get; set; }
    }
}
