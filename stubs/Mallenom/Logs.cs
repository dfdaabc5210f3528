// Stand-in for the outside Mallenom framework: logs and the log view they reach, only the members
// Recar2 calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Mallenom.Diagnostics.Logs
{
    public interface ILog
    {
        void Info(string message);

        void Error(string message, Exception exception = null);
    }

    /// <summary>One written log line.</summary>
    public sealed class LogEntry
    {
        public LogEntry(string source, string level, string message, Exception exception)
        {
            Time = DateTime.Now;
            Source = source;
            Level = level;
            Message = exception == null ? message : message + " " + exception.Message;
        }

        public DateTime Time { get; }
        public string Source { get; }
        public string Level { get; }
        public string Message { get; }

        public override string ToString() => $"{Time:HH:mm:ss.fff} {Level} {Source}: {Message}";
    }

    /// <summary>Hands out named logs; every entry is kept (the newest 1000) and announced to the log views.</summary>
    public static partial class LogManager
    {
        private const int MaxEntries = 1000;
        private static readonly List<LogEntry> _entries = new List<LogEntry>();

        public static event Action<LogEntry> EntryAdded;

        public static ILog GetLog(string name) => new Log(name);

        /// <summary>Returns the log named after the class that calls it.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog GetCurrentClassLog() => GetLog(new StackFrame(1).GetMethod()?.DeclaringType?.Name);

        public static LogEntry[] GetEntries()
        {
            lock (_entries) return _entries.ToArray();
        }

        private static void Add(LogEntry entry)
        {
            lock (_entries)
            {
                if (_entries.Count == MaxEntries) _entries.RemoveAt(0);
                _entries.Add(entry);
            }
            Trace.WriteLine(entry.ToString());
            EntryAdded?.Invoke(entry);
        }

        private sealed class Log : ILog
        {
            private readonly string _name;

            public Log(string name) => _name = name;

            public void Info(string message) => Add(new LogEntry(_name, "INFO", message, null));

            public void Error(string message, Exception exception = null) => Add(new LogEntry(_name, "ERROR", message, exception));
        }
    }

    /// <summary>Lists the log entries, the newest at the bottom.</summary>
    public partial class LogView : ListBox
    {
        public LogView()
        {
            IntegralHeight = false;
            HorizontalScrollbar = true;
            foreach (var entry in LogManager.GetEntries()) if (Accepts(entry)) Items.Add(entry);
            LogManager.EntryAdded += OnEntryAdded;
        }

        private void OnEntryAdded(LogEntry entry)
        {
            if (IsDisposed) return;
            if (InvokeRequired)
            {
                if (IsHandleCreated) BeginInvoke(new Action<LogEntry>(OnEntryAdded), entry);
                return;
            }
            if (!Accepts(entry)) return;
            Items.Add(entry);
            TopIndex = Items.Count - 1;
        }

        protected override void Dispose(bool disposing)
        {
            LogManager.EntryAdded -= OnEntryAdded;
            base.Dispose(disposing);
        }
    }

    /// <summary>The tool bar of a <see cref="LogView"/>: clears it.</summary>
    public class LogViewToolStrip : ToolStrip
    {
        public LogViewToolStrip()
        {
            Items.Add(new ToolStripButton("Clear", null, (s, e) => LogView?.Items.Clear()));
        }

        public LogView LogView { get; set; }
    }
}
