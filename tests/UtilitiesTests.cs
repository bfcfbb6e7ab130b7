/*
 * Unit tests that load settings into the shared instance, then check the order in which setting
 * lookups fall back, and check that names sort with their numbers in numeric order.
 */
using System;
using System.Collections.Generic;
using ELBEREN.Models;
using ELBEREN.Utilities;
using Xunit;

namespace ELBEREN.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void SettingsAreLookedUpByPropertyThenSpaceTypeThenGlobally()
        {
            // Replaces the shared list, so the lookups below see only these four entries.
            Shared.Instance.AppSettingsList = new List<AppSettings>
            {
                new AppSettings { ControlId = "Mobile_DefaultTitle", Value = "Global" },
                new AppSettings { ControlId = "Mobile_DefaultTitle", SpaceTypeId = "desk", Value = "", DefaultValue = "Desk default" },
                new AppSettings { ControlId = "Mobile_DefaultTitle", SpaceTypeId = "room", Value = "Room" },
                new AppSettings { ControlId = "Mobile_DefaultTitle", SpaceTypeId = "room", PropertyId = "hq", Value = "Room at HQ" },
            };

            Assert.Equal("Global", AppSettingHelper.GetGlobalSettingValueByKey("Mobile_DefaultTitle"));
            Assert.Equal("Room at HQ", AppSettingHelper.GetSettingValueBySpaceTypePropertyType("room", "hq", "Mobile_DefaultTitle"));
            // No entry has property "other", so the room entry without a property is expected.
            Assert.Equal("Room", AppSettingHelper.GetSettingValueBySpaceTypePropertyType("room", "other", "Mobile_DefaultTitle"));
            // The desk entry's Value is empty, so its DefaultValue is expected instead of the
            // global value.
            Assert.Equal("Desk default", AppSettingHelper.GetSettingValueBySpaceTypePropertyType("desk", "hq", "Mobile_DefaultTitle"));
            // No parking entry exists, so the lookup is expected to fall back to the global entry.
            Assert.Equal("Global", AppSettingHelper.GetSettingValueBySpaceTypePropertyType("parking", "hq", "Mobile_DefaultTitle"));
            // Passing false is expected to stop the global fallback, so the result is null.
            Assert.Null(AppSettingHelper.GetSettingValueBySpaceTypePropertyType("parking", "hq", "Mobile_DefaultTitle", false));
            Assert.Null(AppSettingHelper.GetGlobalSettingValueByKey("Mobile_Missing"));
        }

        [Fact]
        public void NamesSortWithNumbersInNumericOrder()
        {
            var names = new[] { "Room 10", "Floor 2", "room 2", "Room 1", "Floor 10" };
            Array.Sort(names, new AlphanumComparator());
            // Numeric parts compare as numbers, so "2" sorts before "10", and the lowercase "room
            // 2" still falls between "Room 1" and "Room 10".
            Assert.Equal(new[] { "Floor 2", "Floor 10", "Room 1", "room 2", "Room 10" }, names);
        }
    }
}
