/*
 * Filters resource types by a list of ids and an optional active flag.
 */
using System;
using System.Collections.Generic;

namespace ELBEREN.Models
{
    public class ResourceTypeInfoCriteria
    {
        public List<Guid> ResourceTypeIds { get; set; }
        public bool? IsActive { get; set; }
    }
}
