/*
 * Result of a password reset: a verified flag and a message.
 */
namespace ELBEREN.Models
{
    public class ResetPassword
    {
        public bool IsVerified { get; set; }
        public string ResponseMessage { get; set; }
    }
}
