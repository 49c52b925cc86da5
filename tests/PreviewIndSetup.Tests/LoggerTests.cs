/*
 * Checks that Logger.log appends each message as one line of log.txt in the working directory and
 * that Logger.clear deletes that file.
 */
using System.IO;
using Xunit;

namespace PreviewIndSetup.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LogAppendsLinesAndClearRemovesTheFile()
        {
            Logger.clear();
            Logger.log("first");
            Logger.log("second");

            Assert.Equal(new[] { "first", "second" }, File.ReadAllLines("log.txt"));

            Logger.clear();
            Assert.False(File.Exists("log.txt"));
        }
    }
}
