using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;
using Telvonex.LoggerRegistryConfig;
using Xunit;

namespace Telvonex.Tests
{
    public class LogTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "telvonex-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string appKey = "TelvonexTests-" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Telvonex Communications\" + appKey, false);
            Log.Init(new RecordingLogWriter());
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        private string LogFile => Path.Combine(folder, "logs", "test.log");

        private string WriteEachLevel(string writerName, int fileThreshold)
        {
            Log.Init(writerName, string.Empty);
            Log.Settings = new LogSettings(LogFile, 100, 2, fileThreshold, 0, false);
            Log.Debug("debug line {0}", 1);
            Log.Info("info line {0}", 2);
            Log.Warn("warn line {0}", 3);
            Log.Error("error line", new InvalidOperationException("the cause"));
            return File.Exists(LogFile) ? File.ReadAllText(LogFile) : string.Empty;
        }

        [Fact]
        public void FileLoggingMakesTheFolderAndWritesFormattedLinesAtTheThreshold()
        {
            var text = WriteEachLevel("file-info", 2);

            Assert.Contains("info line 2", text);
            Assert.Contains("warn line 3", text);
            Assert.Contains("error line", text);
            Assert.Contains("the cause", text);
            Assert.DoesNotContain("debug line", text);
        }

        [Theory]
        [InlineData(1, false, false, true)]
        [InlineData(3, true, true, true)]
        [InlineData(4, true, true, true)]
        [InlineData(0, false, false, false)]
        public void FileThresholdFiltersLevels(int threshold, bool debug, bool info, bool error)
        {
            var text = WriteEachLevel("file-threshold-" + threshold, threshold);

            Assert.Equal(debug, text.Contains("debug line 1"));
            Assert.Equal(info, text.Contains("info line 2"));
            Assert.Equal(error, text.Contains("error line"));
        }

        [Fact]
        public void SettingsAreKeptInTheRegistryAndReadBackByANewWriter()
        {
            Log.Init("registry-writer", appKey);
            Log.Settings = new LogSettings(LogFile, 512, 3, 2, 1, true);

            Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Telvonex Communications\" + appKey));
            Log.Init("registry-reader", appKey);
            var read = Log.Settings;
            Assert.Equal(LogFile, read.LogFile);
            Assert.Equal(512, read.FileSizeKb);
            Assert.Equal(3, read.MaxNumberOfFiles);
            Assert.Equal(2, read.FileLogLevelThreshold);
            Assert.Equal(1, read.ConsoleLogLevelThreshold);
            Assert.True(read.UseExclusiveFileLock);
        }

        [Fact]
        public void ACallersWriterGetsEveryCallWithTheTextFormatted()
        {
            var writer = new RecordingLogWriter();
            var cause = new InvalidOperationException("cause");
            Log.Init(writer);

            Log.Info("{0} visitors", 2);
            Log.Warn("warned", cause);

            Assert.Equal((LogType.Info, "2 visitors", (Exception)null), writer.Lines.Take());
            Assert.Equal((LogType.Warn, "warned", (Exception)cause), writer.Lines.Take());
        }

        [Fact]
        public void AFaultedTaskIsLoggedAndACompletedOneIsNot()
        {
            var writer = new RecordingLogWriter();
            Log.Init(writer);
            var cause = new InvalidOperationException("cause");

            Task.FromResult(0).LogError("fine");
            Task.FromException(cause).LogError("x");

            Assert.True(writer.Lines.TryTake(out var line, TimeSpan.FromSeconds(5)));
            Assert.Equal((LogType.Error, "Task failed: x", (Exception)cause), line);
            Assert.False(writer.Lines.TryTake(out _, TimeSpan.FromMilliseconds(300)));
        }
    }
}
