using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace ELBEREN.Tests
{
    /// <summary>
    /// The booking server replacement, started for one test on 127.0.0.1 and a free port, with its
    /// seed's settings changed by name where a test needs it.
    /// </summary>
    public sealed class BookingServerProcess : IDisposable
    {
        private readonly Process process;
        private readonly List<string> output = new List<string>();

        public BookingServerProcess(params (string Setting, string Value)[] settings)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}";

            var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            var server = Path.Combine(Root, "stubs", "BookingServer", "bin", configuration, "net10.0", "BookingServer.dll");
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(server) };
            foreach (var argument in new[] { server, "--urls", Url }.Concat(settings.Select(s => $"--Settings:{s.Setting}={s.Value}")))
                start.ArgumentList.Add(argument);
            process = Process.Start(start);
            process.OutputDataReceived += (_, e) => { lock (output) output.Add(e.Data); };
            process.BeginOutputReadLine();

            using var client = new HttpClient();
            for (var deadline = DateTime.UtcNow.AddSeconds(30); ; Thread.Sleep(100))
            {
                try
                {
                    if (client.GetAsync(Url + "/api/Status").Result.IsSuccessStatusCode)
                        break;
                }
                catch (AggregateException) when (DateTime.UtcNow < deadline && !process.HasExited)
                {
                }
            }
        }

        public string Url { get; }

        /// <summary>The first line of the server's output that matches, once it has been written.</summary>
        public Match WaitForOutput(string pattern)
        {
            return Phone.Wait(() =>
            {
                lock (output)
                    return output.Select(line => Regex.Match(line ?? "", pattern)).FirstOrDefault(m => m.Success);
            }, "server output " + pattern);
        }

        public void Dispose()
        {
            process.Kill();
            process.Dispose();
        }

        private static string Root
        {
            get
            {
                var directory = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(directory.FullName, "ELBEREN.slnx")))
                    directory = directory.Parent;
                return directory.FullName;
            }
        }
    }
}
