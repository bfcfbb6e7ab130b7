/*
 * Wraps resource ids as a List of object, so any element type fits.
 */
using System.Collections.Generic;

namespace ELBEREN.Models
{
    public class ValidateTimeFrameRestrictionModel
    {
        public List<object> ResourceIds { get; set; }
    }
}
