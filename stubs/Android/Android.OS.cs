// Stands in for Android.OS (Bundle, Build) and Android.Runtime (attributes and the resource id
// manager of generated code). Build reports values of this host machine's own (its OS and name);
// each is settable, so a test can give another device's values.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value as string : null;

        public void PutString(string key, string value) => values[key] = value;
    }

    public enum BuildVersionCodes
    {
        R = 30
    }

    public static class Build
    {
        public static string Manufacturer { get; set; } = RuntimeInformation.OSDescription.Split(' ')[0];
        public static string Brand { get; set; } = Manufacturer.ToLowerInvariant();
        public static string Model { get; set; } = Environment.MachineName;
        public static string Device { get; set; } = Environment.MachineName.ToLowerInvariant();
        public static string Product { get; set; } = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();
        public static string Tags { get; set; } = "release-keys";
        public static string Fingerprint { get; set; } = $"{Brand}/{Product}/{Device}:{Environment.OSVersion.Version}:user/{Tags}";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.R;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        /// <summary>Resource ids are the designer's constants here; there is nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}
