/*
 * Checks that Logging.Log writes only lines at or below LogLevel, creates a missing folder, and
 * writes nothing while LogFile is empty.
 */
namespace DraleVan.Tests {
    using System.IO;
    using System.Text;
    using Xunit;

    /// <summary>
    /// The log job: Logging.Log's level filter, its file and its folder
    /// </summary>
    public class LoggingTests {
        [Fact]
        public void LogWritesLinesAtOrBelowLevelAndCreatesFolder() {
            // A random name ensures the folder does not exist yet.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string logFile = folder + "\\InfoCenter.log";
            Logging.LogLevel = 2;
            Logging.LogFile = logFile;
            Logging.Log(2, "kept line");
            Logging.Log(3, "dropped line");
            Logging.LogFile = "";
            Logging.Log(1, "no file line");

            // The file is read as UTF-16, so Log must write that encoding.
            string line = Assert.Single(File.ReadAllLines(logFile, Encoding.Unicode));
            Assert.EndsWith(" kept line", line);
            Directory.Delete(folder, true);
        }
    }
}
