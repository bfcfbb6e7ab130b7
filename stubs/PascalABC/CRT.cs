// Stands in for the PascalABC.NET CRT unit: cursor, colours, delays and keys over System.Console.
// Cursor moves and screen clears are written as ANSI sequences, so they also reach a redirected output.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace CRT
{
    public static class CRT
    {
        // CRT colour numbers 0..15 in order: Black, Blue, Green, Cyan, Red, Magenta, Brown, LightGray,
        // DarkGray, LightBlue, LightGreen, LightCyan, LightRed, LightMagenta, Yellow, White.
        private static readonly ConsoleColor[] Colors =
        {
            ConsoleColor.Black, ConsoleColor.DarkBlue, ConsoleColor.DarkGreen, ConsoleColor.DarkCyan,
            ConsoleColor.DarkRed, ConsoleColor.DarkMagenta, ConsoleColor.DarkYellow, ConsoleColor.Gray,
            ConsoleColor.DarkGray, ConsoleColor.Blue, ConsoleColor.Green, ConsoleColor.Cyan,
            ConsoleColor.Red, ConsoleColor.Magenta, ConsoleColor.Yellow, ConsoleColor.White
        };

        // Keys not yet read: the second code of an arrow key, or what redirected input has sent.
        private static readonly BlockingCollection<char> pending = new BlockingCollection<char>();
        private static Thread inputReader;

        /// <summary>Starts reading redirected standard input in the background, so KeyPressed never blocks.</summary>
        internal static void Init()
        {
            if (!Console.IsInputRedirected || inputReader != null)
                return;
            inputReader = new Thread(() =>
            {
                int c;
                while ((c = Console.In.Read()) >= 0)
                    pending.Add(c == '\n' ? '\r' : (char)c);
                pending.CompleteAdding();
            }) { IsBackground = true };
            inputReader.Start();
        }

        public static void GotoXY(int x, int y) => Console.Out.Write($"\u001b[{y};{x}H");

        public static void ClrScr() => Console.Out.Write("\u001b[2J\u001b[H");

        public static void TextColor(int color) => Console.ForegroundColor = Colors[color & 15];

        public static void TextBackground(int color) => Console.BackgroundColor = Colors[color & 7];

        public static void Delay(int ms)
        {
            Console.Out.Flush();
            Thread.Sleep(ms);
        }

        public static bool KeyPressed()
        {
            if (pending.Count > 0)
                return true;
            return !Console.IsInputRedirected && Console.KeyAvailable;
        }

        /// <summary>
        /// Reads one key without echo. An arrow key gives #0 first and its code on the next call:
        /// Left 37, Up 38, Right 39, Down 40. Redirected input is read as it comes, a line end being Enter;
        /// at its end Esc is given.
        /// </summary>
        public static char ReadKey()
        {
            Console.Out.Flush();
            if (pending.TryTake(out var queued))
                return queued;
            if (Console.IsInputRedirected)
                return pending.TryTake(out queued, Timeout.Infinite) ? queued : (char)27;
            var key = Console.ReadKey(true);
            switch (key.Key)
            {
                case ConsoleKey.LeftArrow:
                case ConsoleKey.UpArrow:
                case ConsoleKey.RightArrow:
                case ConsoleKey.DownArrow:
                    pending.Add((char)key.Key);
                    return '\0';
                case ConsoleKey.Enter:
                    return '\r';
                default:
                    return key.KeyChar;
            }
        }

        /// <summary>Asks for a window of the given size as far as the terminal allows.</summary>
        public static void setwindowsize(int width, int height)
        {
            try
            {
                if (OperatingSystem.IsWindows())
                    Console.SetWindowSize(width, height);
                else if (!Console.IsOutputRedirected)
                    Console.Out.Write($"\u001b[8;{height};{width}t");
            }
            catch (Exception)
            {
                // The terminal keeps its size.
            }
        }
    }
}
