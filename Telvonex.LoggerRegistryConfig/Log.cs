/*
 * Static front for one process-wide ILogWriter: Init installs or builds the writer, and each level
 * method formats its text and forwards it, doing nothing while no writer is set.
 */
using System;
using System.Diagnostics;

namespace Telvonex.LoggerRegistryConfig
{
    public static class Log
    {
        private static ILogWriter logWriter = null;

        /// <summary>
        /// Replaces the writer unconditionally; passing null turns logging off.
        /// </summary>
        public static bool Init(ILogWriter logWriter)
        {
            Log.logWriter = logWriter;
            return true;
        }

        /// <summary>
        /// Returns true without rebuilding when the current writer already has this name; otherwise
        /// builds a registry-configured writer, and on failure traces the message, keeps the
        /// previous writer and returns false.
        /// </summary>
        public static bool Init(string loggerName, string appKey)
        {
            if ((logWriter != null) && (loggerName == logWriter.Name))
                return true;

            try
            {
                logWriter = new RegistryLogWriter(loggerName, appKey);
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to init logging: " + e.Message);
                return false;
            }
        }

        public static LogSettings Settings
        {
            get { return logWriter?.Settings; }
            set
            {
                if (logWriter != null)
                    logWriter.Settings = value;
            }
        }

        public static void Info(string text, params object[] args)
        {
            logWriter?.Write(LogType.Info, FormatText(text, args));
        }

        public static void Debug(string text, params object[] args)
        {
            logWriter?.Write(LogType.Debug, FormatText(text, args));
        }

        public static void Warn(string text, params object[] args)
        {
            logWriter?.Write(LogType.Warn, FormatText(text, args));
        }

        /// <summary>
        /// A call like Warn("x", ex) binds here rather than to the params overload, so the
        /// exception reaches the writer instead of being formatted.
        /// </summary>
        public static void Warn(string text, Exception e)
        {
            logWriter?.Write(LogType.Warn, text, e);
        }

        public static void Error(string text, params object[] args)
        {
            logWriter?.Write(LogType.Error, FormatText(text, args));
        }

        public static void Error(string text, Exception e)
        {
            logWriter?.Write(LogType.Error, text, e);
        }

        /// <summary>
        /// Text comes back untouched when there are no args, so literal braces pass through
        /// unparsed; with args, Info("{0} items", 3) writes "3 items".
        /// </summary>
        private static string FormatText(string format, params object[] args)
        {
            if ((args == null) || (args.Length == 0)) return format;
            return string.Format(format, args);
        }
    }
}
