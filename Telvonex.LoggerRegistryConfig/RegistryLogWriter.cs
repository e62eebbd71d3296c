/*
 * Writer that drives log4net from settings kept under an application key in the HKLM SOFTWARE
 * registry hive. The constructor and every Settings assignment rebuild the logger through
 * CreateLog4NetLogger, which reads Settings and so triggers a lazy registry load the first time.
 * Assigning Settings also saves to both registry views and prepares the log directory before
 * rebuilding. When logging is disabled the logger is null and writes are dropped.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using Microsoft.Win32;

namespace Telvonex.LoggerRegistryConfig
{
    public class RegistryLogWriter : ILogWriter
    {
        /// <summary>
        /// The file pattern reads custom event properties such as contextStack, file and line; the
        /// console pattern prints only level and message.
        /// </summary>
        private static readonly string fileLayoutFormat = "%date  %-5level [%property{contextStack}] [%4thread] %property{file}(%property{line}), %property{category} %property{method} <%property{objectId}> - %message%newline";
        private static readonly string consoleLayoutFormat = "[%level] - %message%newline";

        private string loggerName;
        private string appKey;
        private ILog log;
        private LogSettings settings;

        /// <summary>
        /// The logger is built here, so a registry read happens during construction when appKey is
        /// set.
        /// </summary>
        public RegistryLogWriter(string loggerName, string appKey)
        {
            this.loggerName = loggerName;
            this.appKey = appKey;
            log = CreateLog4NetLogger();
        }

        /// <summary>
        /// Falls back to a fixed name when none was given.
        /// </summary>
        public string Name
        {
            get
            {
                if (loggerName == null)
                    return "RegistryLogWriter";
                return loggerName;
            }
        }

        public LogSettings Settings
        {
            // Loaded from the registry on first read and cached afterwards.
            get
            {
                if (settings == null)
                    LoadSettings();
                return settings;
            }
            // A null value becomes disabled defaults. Registry write errors are not caught here,
            // leaving the new settings assigned but the old logger in place.
            set
            {
                settings = (value == null) ? new LogSettings() : value;

                if (!string.IsNullOrEmpty(appKey))
                    SaveSettings();

                // Directory creation and permission failures are only traced, so the logger
                // rebuild below still runs.
                if (settings.IsEnable && (settings.FileLogLevelThreshold > 0))
                {
                    FileInfo log4NetLogFile = new FileInfo(settings.LogFile);
                    SetUpLogDirectory(log4NetLogFile.Directory);
                    if (log4NetLogFile.Exists)
                        SetUpLogPermissions(new DirectoryInfo(settings.LogFile));
                }

                log = CreateLog4NetLogger();
            }
        }

        /// <summary>
        /// A LogType outside the four cases is ignored; with a null logger every call does nothing.
        /// </summary>
        public void Write(LogType type, string text)
        {
            switch (type)
            {
                case LogType.Info:
                    log?.Info(text);
                    break;

                case LogType.Debug:
                    log?.Debug(text);
                    break;

                case LogType.Warn:
                    log?.Warn(text);
                    break;

                case LogType.Error:
                    log?.Error(text);
                    break;
            }
        }

        public void Write(LogType type, string text, Exception exception)
        {
            switch (type)
            {
                case LogType.Info:
                    log?.Info(text, exception);
                    break;

                case LogType.Debug:
                    log?.Debug(text, exception);
                    break;

                case LogType.Warn:
                    log?.Warn(text, exception);
                    break;

                case LogType.Error:
                    log?.Error(text, exception);
                    break;
            }
        }

        private ILog CreateLog4NetLogger()
        {
            // Closes the previous configuration's appenders before the new ones are configured.
            LogManager.Shutdown();

            if (Settings.IsEnable)
            {
                var fileLayout = new PatternLayout(fileLayoutFormat);
                var consoleLayout = new PatternLayout(consoleLayoutFormat);
                fileLayout.ActivateOptions();
                consoleLayout.ActivateOptions();

                // MaxFileSize is in bytes, so the default 10000 KB gives 10,240,000;
                // MaxSizeRollBackups caps how many rolled files are kept.
                var fileAppender = new RollingFileAppender
                {
                    File = Settings.LogFile,
                    Layout = fileLayout,
                    RollingStyle = RollingFileAppender.RollingMode.Size,
                    MaxFileSize = 1024 * Settings.FileSizeKb,
                    MaxSizeRollBackups = Settings.MaxNumberOfFiles,
                    Threshold = ConvertLogLevelThreshold(Settings.FileLogLevelThreshold)
                };

                // An exclusive lock holds the file open between writes, while the minimal lock
                // opens and closes it per write so other processes can share it.
                if (Settings.UseExclusiveFileLock)
                    fileAppender.LockingModel = new FileAppender.ExclusiveLock();
                else
                    fileAppender.LockingModel = new FileAppender.MinimalLock();

                fileAppender.ActivateOptions();
                BasicConfigurator.Configure(fileAppender);

                // Writes through System.Diagnostics.Debug output, which a debugger or debug
                // listener shows.
                var debugAppender = new DebugAppender
                {
                    Layout = consoleLayout,
                    Threshold = ConvertLogLevelThreshold(Settings.ConsoleLogLevelThreshold)
                };

                debugAppender.ActivateOptions();
                BasicConfigurator.Configure(debugAppender);

                return LogManager.GetLogger(loggerName);
            }

            return null;
        }

        /// <summary>
        /// Starts from disabled defaults, which stand when there is no appKey or no registry key.
        /// Missing values fall back to 10000 KB, 10 files, level 0 and no exclusive lock, and
        /// logPath may be null.
        /// </summary>
        private void LoadSettings()
        {
            settings = new LogSettings();

            if (!string.IsNullOrEmpty(appKey))
            {
                using RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Telvonex Communications\" + appKey);
                if (key != null)
                    settings = new LogSettings((string)key.GetValue("logPath"),
                        (int)key.GetValue("FileSizeKB", 10000),
                        (int)key.GetValue("NbrFiles", 10),
                        (int)key.GetValue("DBGFile", 0),
                        (int)key.GetValue("DBGView", 0),
                        (int)key.GetValue("ExclusiveFileLock", 0) == 1);
            }
        }

        /// <summary>
        /// Writes the 32-bit view always and the 64-bit view on 64-bit Windows, so LoadSettings,
        /// which opens HKLM through the process's own view, finds the same values from a 32- or
        /// 64-bit process.
        /// </summary>
        private void SaveSettings()
        {
            using (RegistryKey key = CreateAppKey(RegistryView.Registry32))
                WriteSettings(key, settings);

            if (Environment.Is64BitOperatingSystem)
            {
                using (RegistryKey key = CreateAppKey(RegistryView.Registry64))
                    WriteSettings(key, settings);
            }
        }

        private void WriteSettings(RegistryKey key, LogSettings settings)
        {
            key.SetValue("logPath", settings.LogFile, RegistryValueKind.String);
            key.SetValue("FileSizeKB", settings.FileSizeKb, RegistryValueKind.DWord);
            key.SetValue("NbrFiles", settings.MaxNumberOfFiles, RegistryValueKind.DWord);
            key.SetValue("DBGFile", settings.FileLogLevelThreshold, RegistryValueKind.DWord);
            key.SetValue("DBGView", settings.ConsoleLogLevelThreshold, RegistryValueKind.DWord);
            key.SetValue("ExclusiveFileLock", settings.UseExclusiveFileLock ? 1 : 0, RegistryValueKind.DWord);
        }

        /// <summary>
        /// CreateSubKey opens or creates the key; the base key is disposed here, while the caller
        /// owns and disposes the returned subkey.
        /// </summary>
        private RegistryKey CreateAppKey(RegistryView registryView)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                return baseKey.CreateSubKey(@"SOFTWARE\Telvonex Communications\" + appKey);
        }

        /// <summary>
        /// Maps stored numbers to log4net thresholds: 1 Error, 2 Info, 3 Debug, 4 All, anything
        /// else Off. A threshold passes its level and higher ones, so 2 lets Info, Warn and Error
        /// through but not Debug.
        /// </summary>
        private static Level ConvertLogLevelThreshold(int level)
        {
            switch (level)
            {
                case 1:
                    return Level.Error;

                case 2:
                    return Level.Info;

                case 3:
                    return Level.Debug;

                case 4:
                    return Level.All;

                default:
                    return Level.Off;
            }
        }

        /// <summary>
        /// Creates the directory if missing before granting permissions; any failure is traced and
        /// swallowed.
        /// </summary>
        private void SetUpLogDirectory(DirectoryInfo directory)
        {
            try
            {
                if (!directory.Exists)
                    directory.Create();

                SetUpLogPermissions(directory);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Failed to set up log file directory: " + directory.FullName + ". " + e.Message);
            }
        }

        /// <summary>
        /// Grants the Everyone group Modify, inherited by subfolders and files; NoPropagateInherit
        /// keeps it to direct children. Failures are traced, not thrown.
        /// </summary>
        private void SetUpLogPermissions(DirectoryInfo directoryInfo)
        {
            try
            {
                var directorySecurity = directoryInfo.GetAccessControl();
                directorySecurity.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    FileSystemRights.Modify,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.NoPropagateInherit,
                    AccessControlType.Allow));
                directoryInfo.SetAccessControl(directorySecurity);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Failed to set log permissions for " + directoryInfo.FullName + ". " + e.Message);
            }
        }
    }
}
