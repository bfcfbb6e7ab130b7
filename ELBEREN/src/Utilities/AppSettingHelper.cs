using System.Linq;
using ELBEREN.Models;

namespace ELBEREN.Utilities
{
    /// <summary>
    /// Reads the mobile settings loaded into Shared.Instance.AppSettingsList, matched by ControlId.
    /// A row's Value is taken, or its DefaultValue when Value is empty; a missing setting gives null.
    /// </summary>
    public static class AppSettingHelper
    {
        /// <summary>
        /// The value of a setting that applies to every space type and property.
        /// </summary>
        public static string GetGlobalSettingValueByKey(string key)
        {
            return ValueOf(Find(key, null, null));
        }

        /// <summary>
        /// The value for a space type at a property: the property's own row first, then the space
        /// type's row, and when fallBackToGlobal is set the global row last.
        /// </summary>
        public static string GetSettingValueBySpaceTypePropertyType(string spaceTypeId, string propertyId, string key, bool fallBackToGlobal = true)
        {
            var setting = (string.IsNullOrEmpty(propertyId) ? null : Find(key, spaceTypeId, propertyId))
                ?? Find(key, spaceTypeId, null)
                ?? (fallBackToGlobal ? Find(key, null, null) : null);
            return ValueOf(setting);
        }

        private static AppSettings Find(string key, string spaceTypeId, string propertyId)
        {
            return Shared.Instance.AppSettingsList?.FirstOrDefault(s => s.ControlId == key
                && string.Equals(s.SpaceTypeId ?? "", spaceTypeId ?? "", System.StringComparison.OrdinalIgnoreCase)
                && string.Equals(s.PropertyId ?? "", propertyId ?? "", System.StringComparison.OrdinalIgnoreCase));
        }

        private static string ValueOf(AppSettings setting)
        {
            return setting == null ? null : string.IsNullOrEmpty(setting.Value) ? setting.DefaultValue : setting.Value;
        }
    }
}
