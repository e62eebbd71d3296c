/*
 * Immutable log configuration holding file path, rollover size and count, file and console level
 * thresholds and lock mode, with the enabled state derived from the thresholds.
 */
using System;

namespace Telvonex.LoggerRegistryConfig
{
    public class LogSettings
    {
        public LogSettings()
            : this("", false)
        {
        }

        /// <summary>
        /// Uses 10000 KB per file and 10 files; the IsEnable assignment then overrides the zero
        /// thresholds, setting both to 3 when enabled.
        /// </summary>
        public LogSettings(string logFile, bool enable)
            : this(logFile, 10000, 10, 0, 0, false)
        {
            IsEnable = enable;
        }

        public LogSettings(string logFile, int fileSizeKb, int maxNumberOfFiles, int fileLogLevelTreshold, int consoleLogLevelThreshold, bool useExclusiveFileLock)
        {
            LogFile = logFile;
            FileSizeKb = fileSizeKb;
            MaxNumberOfFiles = maxNumberOfFiles;
            FileLogLevelThreshold = fileLogLevelTreshold;
            ConsoleLogLevelThreshold = consoleLogLevelThreshold;
            UseExclusiveFileLock = useExclusiveFileLock;
        }

        public string LogFile { get; private set; }
        public int FileSizeKb { get; private set; }
        public int MaxNumberOfFiles { get; private set; }
        public int FileLogLevelThreshold { get; private set; }
        public int ConsoleLogLevelThreshold { get; private set; }
        public Boolean UseExclusiveFileLock { get; private set; }

        /// <summary>
        /// True when either threshold is above 0, so a file-only or console-only setting still
        /// counts as enabled.
        /// </summary>
        public Boolean IsEnable
        {
            get { return FileLogLevelThreshold > 0 || ConsoleLogLevelThreshold > 0; }
            private set { FileLogLevelThreshold = ConsoleLogLevelThreshold = value ? 3 : 0; }
        }
    }
}
