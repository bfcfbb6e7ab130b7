/*
 * One non-working period for a property, running from FromDate to ToDate, with an active flag.
 */
using System;

namespace ELBEREN.Models
{
    public class Holiday
    {
        public string WorkingNonWorkingId { get; set; }
        public string PropertyId { get; set; }
        public DateTime ToDate { get; set; }
        public DateTime FromDate { get; set; }
        public bool IsActive { get; set; }
    }
}
