/*
 * Carries the details entered for an external user being added: first and last name, company,
 * email, the ids of the logged-in user and of whoever added it, and a new-record flag.
 */
using System;

namespace ELBEREN.Models
{
    public class AddExternalUser
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Recomputed on every read by joining the two parts with one space; C# treats a null part
        /// as empty, so FirstName "Ann" with LastName null gives "Ann ".
        /// </summary>
        public string Name { get { return FirstName + " " + LastName; } }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string LoggedInUserId { get; set; }
        public string AddedBy { get; set; }
        public Boolean IsNew { get; set; }


    }
}
