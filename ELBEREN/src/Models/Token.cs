/*
 * Holds a token response; expires_in is a string, so any expiry arithmetic needs parsing first.
 */
namespace ELBEREN.Models
{
    public class Token
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public string expires_in { get; set; }
        public string error { get; set; }
        public string error_description { get; set; }

    }
}
