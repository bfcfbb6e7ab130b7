/*
 * Result of a forgot-password request: a verified flag and a message.
 */
namespace ELBEREN.Models
{
    public class ForgotPassword
    {
        public bool IsVerified { get; set; }
        public string ResponseMessage { get; set; }
    }
}
