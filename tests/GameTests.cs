/*
 * Starts the game's built assembly with dotnet as a child process, gathers every line it prints
 * into one shared buffer, and drives it by writing keys to its standard input. Each step waits,
 * through WaitFor, for a text to appear before the next key is sent, so a key arrives only once
 * the screen that reads it is up.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace ELBEREN.Tests
{
    public class GameTests
    {
        [Fact]
        public void EnterOpensTheMenuAndStartsTheRaceWhereArrowsMoveTheCar()
        {
            var start = new ProcessStartInfo("dotnet", $"\"{typeof(Program).Assembly.Location}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8
            };
            using var game = Process.Start(start);
            var screen = new StringBuilder();
            // This handler runs on the process's reader thread while WaitFor polls from the test
            // thread, so both lock the same buffer.
            game.OutputDataReceived += (_, e) => { lock (screen) screen.AppendLine(e.Data); };
            game.BeginOutputReadLine();
            try
            {
                WaitFor(screen, "Нажмите <Enter> для продолжения...");
                game.StandardInput.Write("\n");
                game.StandardInput.Flush();
                WaitFor(screen, "<<NEW GAME>>");
                game.StandardInput.Write("\n");
                game.StandardInput.Flush();
                WaitFor(screen, "Life 3");
                WaitFor(screen, "Score 2");
                game.StandardInput.Write("\0'\0&");
                game.StandardInput.Flush();
                // Right then up: the car's top cell moves from column 67, row 70 to column 68, row 69.
                WaitFor(screen, "\u001b[69;68H");
            }
            finally
            {
                // Killed in finally so a failed wait does not leave the game running.
                game.Kill();
            }
        }

        private static void WaitFor(StringBuilder screen, string text)
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (true)
            {
                lock (screen)
                    if (screen.ToString().Contains(text))
                        return;
                // Checked after the search, so text that is already there returns at once; after
                // 60 s the assertion fails and names the missing text.
                Assert.True(DateTime.UtcNow < deadline, $"the game never showed {text}");
                Thread.Sleep(50);
            }
        }
    }
}
