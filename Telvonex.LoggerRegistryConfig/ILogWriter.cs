/*
 * Named log sink whose settings can be replaced and which writes level-tagged text, optionally
 * with an exception.
 */
using System;

namespace Telvonex.LoggerRegistryConfig
{
    public interface ILogWriter
    {
        string Name { get; }
        LogSettings Settings { get; set; }

        void Write(LogType type, string text);

        void Write(LogType type, string text, Exception exception);
    }
}
