// Stand-in for the outside Mallenom framework: a log view that lists only the entries of some logs.
using System;

namespace Mallenom.Diagnostics.Logs
{
    public partial class LogView
    {
        private Predicate<LogEntry> _filter;

        /// <summary>Which entries the view lists (null: all); setting it lists the kept entries again.</summary>
        public Predicate<LogEntry> Filter
        {
            get => _filter;
            set
            {
                _filter = value;
                Items.Clear();
                foreach (var entry in LogManager.GetEntries()) if (Accepts(entry)) Items.Add(entry);
            }
        }

        private bool Accepts(LogEntry entry) => _filter == null || _filter(entry);
    }
}
