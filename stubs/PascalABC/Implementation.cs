// Stands in for the PascalABC.NET start-up classes that a compiled program calls before and after
// its main block.
using System;
using System.Globalization;
using System.Text;

namespace PABCSystem_implementation______
{
    public static class PABCSystem_implementation______
    {
        /// <summary>Start of the run: UTF-8 output and the culture named in the configuration.</summary>
        public static void bh()
        {
            Console.OutputEncoding = Encoding.UTF8;
            if (PABCSystem.PABCSystem.__CONFIG__.TryGetValue("full_locale", out var locale))
                CultureInfo.CurrentCulture = new CultureInfo(Convert.ToString(locale));
        }

        /// <summary>End of the run: colours back to the terminal's own, output flushed.</summary>
        public static void bi()
        {
            Console.ResetColor();
            Console.Out.Flush();
        }
    }
}

namespace PABCExtensions_implementation______
{
    public static class PABCExtensions_implementation______
    {
        /// <summary>The extensions unit keeps no state here.</summary>
        public static void bk()
        {
        }
    }
}

namespace CRT_implementation______
{
    public static class CRT_implementation______
    {
        public static void bl() => CRT.CRT.Init();
    }
}
