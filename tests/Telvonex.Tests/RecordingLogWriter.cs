using System;
using System.Collections.Concurrent;
using System.Threading;
using Telvonex.LoggerRegistryConfig;
using Xunit;

// Log and the stand-in credential formats are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telvonex.Tests
{
    /// <summary>
    /// A caller's own writer that keeps what it is handed.
    /// </summary>
    public class RecordingLogWriter : ILogWriter
    {
        public BlockingCollection<(LogType Type, string Text, Exception Exception)> Lines { get; } = new BlockingCollection<(LogType, string, Exception)>();
        public string Name => "recording";
        public LogSettings Settings { get; set; }

        public void Write(LogType type, string text) => Lines.Add((type, text, null));

        public void Write(LogType type, string text, Exception exception) => Lines.Add((type, text, exception));
    }
}
