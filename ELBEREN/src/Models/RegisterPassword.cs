/*
 * Result of setting a password: a success flag and a message.
 */
namespace ELBEREN.Models
{
    public class RegisterPassword
    {
        public bool IsSuccess { get; set; }
        public string ResponseMessage { get; set; }
    }
}
