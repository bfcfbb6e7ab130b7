/*
 * Describes one resource type: its id, image URL, active and add-on flags, names in several forms,
 * version, whether participants and web-app search are allowed, and whether code lookup or
 * client-matter chargebacks are enabled for it.
 */
using System;

namespace ELBEREN.Models
{
    public class ResourceTypeInfo
    {
        public Guid ResourceTypeId { get; set; }
        public string ImageFileUrl { get; set; }
        public bool IsActive { get; set; }
        public bool IsAddOn { get; set; }
        public string ResourceTypeName { get; set; }
        public bool AllowParticipants { get; set; }
        public bool AllowSearchWebApp { get; set; }
        public int Version { get; set; }
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public string NameByCulture { get; set; }
        public bool IsCodeLookupEnabled { get; set; }
        public bool IsClientMatterEnabled { get; set; }
    }
}
