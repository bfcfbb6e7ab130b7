/*
 * Filters lookup items by list id, active flag and locale; the nullable fields can be left unset.
 */
using System;

namespace ELBEREN.Models
{
    public class LookUpItemCriteria
    {
        public Guid? ListId { get; set; }
        public bool? IsActive { get; set; }
        public string Locale { get; set; }
    }
}
