// Stands in for the Java types of Mono.Android that the Android head uses (Java.Lang, Java.IO,
// Java.Util, Java.Text, Java.Interop): Runtime.Exec runs a real process, File looks at the file
// system, DateFormat formats in this machine's time zone.
using System;
using System.Globalization;
using System.IO;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases nothing in this stub, unlike Mono.Android's Java.Lang.Object, whose Dispose
        /// frees the object's reference to its Java peer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Process : Object
    {
        private readonly System.Diagnostics.Process process;

        internal Process(System.Diagnostics.Process process)
        {
            this.process = process;
        }

        public Stream InputStream => process.StandardOutput.BaseStream;

        public void Destroy()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.Dispose();
        }
    }

    public class Runtime : Object
    {
        private static readonly Runtime runtime = new Runtime();

        public static Runtime GetRuntime() => runtime;

        /// <summary>Starts the program; one that does not exist throws, as on Java.</summary>
        public Process Exec(string[] cmdarray)
        {
            // A missing program throws the exception of System.Diagnostics.Process.Start here, not
            // the IOException that Java's Runtime.exec throws.
            var info = new System.Diagnostics.ProcessStartInfo(cmdarray[0]) { RedirectStandardOutput = true, UseShellExecute = false };
            for (int i = 1; i < cmdarray.Length; i++)
            {
                info.ArgumentList.Add(cmdarray[i]);
            }
            return new Process(System.Diagnostics.Process.Start(info));
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);
    }

    public abstract class Reader : Java.Lang.Object
    {
        internal TextReader Text;
    }

    public class InputStreamReader : Reader
    {
        public InputStreamReader(Stream stream)
        {
            Text = new StreamReader(stream);
        }
    }

    public class BufferedReader : Reader
    {
        public BufferedReader(Reader reader)
        {
            Text = reader.Text;
        }

        public string ReadLine() => Text.ReadLine();
    }
}

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public Date(long date)
        {
            Time = date;
        }

        public long Time { get; }
    }

    public class Locale : Java.Lang.Object
    {
        public Locale(string language)
        {
            Language = language;
        }

        public string Language { get; }
    }
}

namespace Java.Text
{
    public class DateFormat : Java.Lang.Object
    {
        /// <summary>
        /// The pattern is used as a .NET custom date format string, not in Java's SimpleDateFormat
        /// syntax, so letters that differ between the two give different text (Java's a for AM/PM
        /// is tt in .NET).
        /// </summary>
        private readonly string pattern;

        internal DateFormat(string pattern)
        {
            this.pattern = pattern;
        }

        /// <summary>Formats the instant in this machine's time zone, as a device does in its own.</summary>
        public string Format(Java.Util.Date date) =>
            DateTimeOffset.FromUnixTimeMilliseconds(date.Time).ToLocalTime().ToString(pattern, CultureInfo.CurrentCulture);
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
