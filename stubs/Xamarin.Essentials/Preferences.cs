// Stands in for Xamarin.Essentials.Preferences: string values kept in a JSON file, so they survive a
// restart. The file is preferences.json in the app's storage folder: ELBEREN_HOME when that is set,
// else ELBEREN under the user's local application data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object gate = new object();

        private static string FilePath => Path.Combine(
            Environment.GetEnvironmentVariable("ELBEREN_HOME") is string home && home.Length > 0
                ? home
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ELBEREN"),
            "preferences.json");

        public static bool ContainsKey(string key)
        {
            lock (gate)
            {
                return Load().ContainsKey(key);
            }
        }

        public static string Get(string key, string defaultValue)
        {
            lock (gate)
            {
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                // As on the device, setting null removes the key.
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Save(values);
            }
        }

        public static void Remove(string key)
        {
            lock (gate)
            {
                var values = Load();
                if (values.Remove(key))
                    Save(values);
            }
        }

        private static Dictionary<string, string> Load()
        {
            var path = FilePath;
            return File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        private static void Save(Dictionary<string, string> values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }
    }
}
