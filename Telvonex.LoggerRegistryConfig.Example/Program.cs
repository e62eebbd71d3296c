using System;
using System.IO;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.LoggerRegistryConfig.Example
{
    /// <summary>
    /// Logs a line at each level to the file given, with settings kept in the registry under the
    /// app key given, then reads the settings back through a new writer.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Telvonex.LoggerRegistryConfig.Example.exe <log file> <app key>");
                return 2;
            }

            var logFile = Path.GetFullPath(args[0]);
            var appKey = args[1];

            Log.Init("Example", appKey);
            Log.Settings = new LogSettings(logFile, 1024, 5, 4, 0, false);
            Log.Debug("Debug line from the example");
            Log.Info("Info line for app key {0}", appKey);
            Log.Warn("Warn line from the example");
            Log.Error("Error line from the example", new InvalidOperationException("an example exception"));

            Log.Init("ExampleReader", appKey);
            var read = Log.Settings;
            Console.WriteLine($@"Settings read back from HKLM\SOFTWARE\Telvonex Communications\{appKey}:");
            Console.WriteLine($"  log file: {read.LogFile}");
            Console.WriteLine($"  file size: {read.FileSizeKb} KB, files kept: {read.MaxNumberOfFiles}");
            Console.WriteLine($"  file threshold: {read.FileLogLevelThreshold}, console threshold: {read.ConsoleLogLevelThreshold}, exclusive lock: {read.UseExclusiveFileLock}");
            Console.WriteLine($"Logged to {logFile}");
            return 0;
        }
    }
}
