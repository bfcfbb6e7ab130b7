/*
 * Describes one application setting: its setting, space type and property ids, its type, its
 * string value and default, and whether it is property-level, plus an integer setting type,
 * control id, version and modification time.
 */
using System;

namespace ELBEREN.Models
{
    public class AppSettings
    {
        public string SettingId { get; set; }
        public string SpaceTypeId { get; set; }
        public string PropertyId { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public string DefaultValue { get; set; }
        public bool IsPropertySetting { get; set; }

        public int SettingType { get; set; }

        public string ControlId { get; set; }

        public int Version { get; set; }

        public DateTime ModifiedOn { get; set; }

        public Boolean IsNew { get; set; }
    }
}
