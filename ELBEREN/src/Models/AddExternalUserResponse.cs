/*
 * Holds the visitor record returned after an external user is added: its VisitorId plus the same
 * name, company and email fields as the request.
 */
namespace ELBEREN.Models
{
    public class AddExternalUserResponse
    {
        public string VisitorId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Built on each read as FirstName, a space, then LastName; with both null the result is a
        /// single space.
        /// </summary>
        public string Name { get { return FirstName + " " + LastName; } }
        public string CompanyName { get; set; }
        public string Email { get; set; }
    }
}
