/*
 * Holds a compatibility check result; inside ELBEREN.Models this name hides System.Version.
 */
using System;

namespace ELBEREN.Models
{
    public class Version
    {
        public string Message { get; set; }
        public bool IsCompatible { get; set; }
        public bool AllowApiConfiguration { get; set; }
    }
}
