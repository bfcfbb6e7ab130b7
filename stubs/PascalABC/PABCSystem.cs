// Stands in for the PascalABC.NET runtime's PABCSystem unit: a small working replacement over
// System.Console with only the members the console game calls.
using System;
using System.Collections.Generic;
using System.Text;

namespace PABCSystem
{
    public static class PABCSystem
    {
        // The Windows console shows control characters as these code page 437 glyphs.
        private const string ControlGlyphs = "\0☺☻♥♦♣♠•◘○◙♂♀♪♫☼►◄↕‼¶§▬↨↑↓→←∟↔▲▼";

        private static Random random = new Random();

        public static bool IsConsoleApplication;

        public static Dictionary<string, object> __CONFIG__ = new Dictionary<string, object>();

        public static void Write(params object[] args)
        {
            var text = new StringBuilder();
            foreach (var arg in args)
                foreach (var c in Convert.ToString(arg))
                    text.Append(c > '\0' && c < ' ' && c != '\r' && c != '\n' ? ControlGlyphs[c] : c);
            Console.Out.Write(text.ToString());
        }

        public static void Writeln(params object[] args)
        {
            Write(args);
            Console.Out.WriteLine();
        }

        /// <summary>A random integer from 0 to n - 1.</summary>
        public static int Random(int n) => random.Next(n);

        public static void Randomize() => random = new Random();

        public static char Chr(int code) => (char)code;
    }
}
