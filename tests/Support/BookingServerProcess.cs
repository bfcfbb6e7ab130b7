using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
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

        /// <summary>The seeded property's time zone; the tests give times of day there.</summary>
        public static readonly TimeZoneInfo London = TimeZoneInfo.FindSystemTimeZoneById("Europe/London");

        public static DateTime LondonNow => TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, London);

        private static readonly HttpClient client = new HttpClient();

        /// <summary>The server's JSON answer to a request of the app's, e.g. to set up or read its data.</summary>
        public JsonNode Post(string path, object body)
        {
            var content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
            return JsonNode.Parse(client.PostAsync(Url + path, content).Result.Content.ReadAsStringAsync().Result);
        }

        public JsonNode Get(string path)
        {
            return JsonNode.Parse(client.GetStringAsync(Url + path).Result);
        }

        /// <summary>Books the resource for the user from start to finish (London times); gives the booking's id.</summary>
        public string Book(string userId, string resourceId, DateTime start, DateTime finish, string title = null)
        {
            var booking = Post("/api/booking", new
            {
                OwnerId = userId,
                Title = title,
                BookingItems = new[] { new { ResourceId = resourceId, Start = TimeZoneInfo.ConvertTimeToUtc(start, London), Finish = TimeZoneInfo.ConvertTimeToUtc(finish, London) } }
            });
            return booking["BookingId"]?.GetValue<string>() ?? throw new InvalidOperationException(booking["Message"]?.ToString());
        }

        /// <summary>The first line of the server's output that matches, once it has been written.</summary>
        public Match WaitForOutput(string pattern)
        {
            return Phone.Wait(() =>
            {
                lock (output)
                    return output.Select(line => Regex.Match(line ?? "", pattern)).FirstOrDefault(m => m.Success);
            }, "server output " + pattern);
        }

        /// <summary>Stops the server; a test may stop it early, to be out of reach, as well.</summary>
        public void Dispose()
        {
            if (process.HasExited)
                return;
            process.Kill();
            process.WaitForExit();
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
