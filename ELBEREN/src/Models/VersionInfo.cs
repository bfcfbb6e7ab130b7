/*
 * Holds two version strings; this Version is a string property, not the Version class.
 */
using System;

namespace ELBEREN.Models
{
    public class VersionInfo
    {
        public string WebAppVersion { get; set; }
        public string Version { get; set; }
    }
}
