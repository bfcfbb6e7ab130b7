/*
 * Result of an email check: a verified flag and a response message.
 */
namespace ELBEREN.Models
{
    public class EmailVerify
    {
        public bool IsVerified { get; set; }
        public string ResponseMessage { get; set; }
    }
}
