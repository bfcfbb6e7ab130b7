/*
 * One setting value stored for a specific property, keyed by property, setting and control ids,
 * with its type and value held as strings.
 */
using System;

namespace ELBEREN.Models
{
    public class PropertySettings
    {
        public string PropertyId { get; set; }
        public string SettingId { get; set; }
        public string ControlId { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public string PropertySettingId { get; set; }
    }
}
