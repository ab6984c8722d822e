using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Trace.Listeners and LogManager.LoggerFactory are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANDETRO.Common.Tests
{
    /// <summary>
    /// Listens on the Trace listeners for the life of a test and collects the lines that reach them.
    /// </summary>
    internal sealed class TraceCapture : IDisposable
    {
        private readonly StringWriter _text = new StringWriter();
        private readonly TextWriterTraceListener _listener;

        public TraceCapture()
        {
            _listener = new TextWriterTraceListener(_text);
            Trace.Listeners.Add(_listener);
        }

        public string[] Lines
        {
            get { return _text.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries); }
        }

        public void Dispose()
        {
            Trace.Listeners.Remove(_listener);
        }
    }
}
