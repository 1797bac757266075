// Stand-in for the TracerX logging library, which no registry serves: the members the add-in calls. It writes the
// text log (DefaultTextFile), and SplunkLogging keeps the events at or above Root.SplunkTraceLevel in memory
// until the add-in uploads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace TracerX
{
    /// <summary>
    /// Every logger here obeys Root's thresholds alone, since Write checks only Root's levels,
    /// whereas TracerX loggers can carry levels of their own. Output reaches only the text file,
    /// the console and the Splunk buffer: the binary-file, debug, event-log and event-handler
    /// levels are stored, and set by Xml.Configure, but drive nothing, unlike TracerX, which writes
    /// to those outputs. The text file only ever appends, so FullFilePolicy and Archives change
    /// nothing, unlike TracerX, which wraps or rolls a full file.
    /// </summary>
    public enum TraceLevel { Undefined, Off, Fatal, Error, Warn, Info, Debug, Verbose }

    public enum FullFilePolicy { Wrap, Roll, Close }

    public class TextFile
    {
        private readonly object gate = new object();
        private StreamWriter writer;
        public string Directory { get; set; }
        public string Name { get; set; } = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly()?.Location ?? "TracerX");
        public string FormatString { get; set; } = "{level} {time:HH:mm:ss.fff} {msg}";
        public FullFilePolicy FullFilePolicy { get; set; }
        public uint Archives { get; set; }
        public string FullPath => Path.Combine(Directory ?? ".", Name + ".txt");

        public void Open()
        {
            lock (gate)
            {
                if (writer != null) return;
                System.IO.Directory.CreateDirectory(Directory ?? ".");
                writer = new StreamWriter(new FileStream(FullPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
            }
        }

        internal void Write(string line)
        {
            lock (gate) writer?.WriteLine(line);
        }
    }

    public class BinaryFile
    {
        public string Directory { get; set; }
    }

    public class Logger
    {
        private static readonly Dictionary<string, Logger> loggers = new Dictionary<string, Logger>();

        public static Logger Root { get; } = new Logger("Root");
        public static TextFile DefaultTextFile { get; } = new TextFile();
        public static BinaryFile DefaultBinaryFile { get; } = new BinaryFile();

        private Logger(string name) => Name = name;

        public string Name { get; }
        public TraceLevel BinaryFileTraceLevel { get; set; } = TraceLevel.Info;
        public TraceLevel TextFileTraceLevel { get; set; } = TraceLevel.Info;
        public TraceLevel SplunkTraceLevel { get; set; } = TraceLevel.Off;
        public TraceLevel ConsoleTraceLevel { get; set; } = TraceLevel.Off;
        public TraceLevel DebugTraceLevel { get; set; } = TraceLevel.Off;
        public TraceLevel EventLogTraceLevel { get; set; } = TraceLevel.Off;
        public TraceLevel EventHandlerTraceLevel { get; set; } = TraceLevel.Off;

        public static Logger GetLogger(string name)
        {
            lock (loggers)
            {
                if (!loggers.TryGetValue(name, out var logger)) loggers[name] = logger = new Logger(name);
                return logger;
            }
        }

        public void Error(params object[] msg) => Write(TraceLevel.Error, msg);
        public void Warn(params object[] msg) => Write(TraceLevel.Warn, msg);
        public void Info(params object[] msg) => Write(TraceLevel.Info, msg);
        public void Debug(params object[] msg) => Write(TraceLevel.Debug, msg);

        private static bool On(TraceLevel threshold, TraceLevel level) => threshold != TraceLevel.Off && level <= threshold;

        private void Write(TraceLevel level, object[] msg)
        {
            var text = string.Concat(msg);
            var time = DateTime.Now;
            if (On(Root.TextFileTraceLevel, level)) DefaultTextFile.Write(Format(DefaultTextFile.FormatString, level, time, text));
            if (On(Root.ConsoleTraceLevel, level)) Console.WriteLine(Format(ConsoleLogging.FormatString, level, time, text));
            if (On(Root.SplunkTraceLevel, level)) SplunkLogging.Add($"{time.ToUniversalTime():o} {level} {Name} {text}");
        }

        private static string Format(string format, TraceLevel level, DateTime time, string msg) =>
            Regex.Replace(format, @"\{(\w+)(?::([^}]*))?\}", m =>
                m.Groups[1].Value == "level" ? level.ToString() :
                m.Groups[1].Value == "time" ? time.ToString(m.Groups[2].Success ? m.Groups[2].Value : "o") :
                m.Groups[1].Value == "msg" ? msg :
                m.Groups[1].Value == "ind" ? string.Empty : m.Value);

        public static class ConsoleLogging
        {
            public static string FormatString { get; set; } = "{level} {msg}";
        }

        public static class DebugLogging
        {
            public static string FormatString { get; set; } = "{level} {msg}";
        }

        public static class Xml
        {
            /// <summary>Reads trace levels from an XML file of elements named after Root's level properties.</summary>
            public static void Configure(string path)
            {
                foreach (var element in System.Xml.Linq.XDocument.Load(path).Descendants())
                {
                    var property = typeof(Logger).GetProperty(element.Name.LocalName);
                    if (property?.PropertyType == typeof(TraceLevel))
                        property.SetValue(Root, Enum.Parse(typeof(TraceLevel), element.Value.Trim(), true));
                }
            }
        }

        /// <summary>The buffer of events bound for the log service; BufferFull is raised each time it fills.</summary>
        public static class SplunkLogging
        {
            private static readonly List<string> buffer = new List<string>();
            public static int Capacity { get; set; } = 1000;
            public static event EventHandler BufferFull;

            public static bool HasEntries { get { lock (buffer) return buffer.Count > 0; } }

            internal static void Add(string entry)
            {
                bool full;
                lock (buffer)
                {
                    buffer.Add(entry);
                    full = buffer.Count == Capacity;
                }
                if (full) BufferFull?.Invoke(null, EventArgs.Empty);
            }

            public static string[] DumpBuffer()
            {
                lock (buffer)
                {
                    var events = buffer.ToArray();
                    buffer.Clear();
                    return events;
                }
            }

            public static void ReinsertLogs(string[] events)
            {
                lock (buffer) buffer.InsertRange(0, events);
            }
        }
    }
}
