using System.IO;
using DoPatch.PatchException;
using DoPatch.Tables;
using DoPatch.Tools;
using Xunit;

namespace DoPatch.Tests
{
    public class TablesTests
    {
        static readonly string settingsTable = Path.Combine(TestPaths.Source, "Config.csv");

        [Fact]
        public void SettingsTableReadsRowsAndBlocks()
        {
            Config config = new Config(settingsTable);
            Assert.Equal("Config.csv", config.ConfigTableName);
            Assert.Equal("DO.exe", config.ExecuteProgram);
            Assert.Equal(18021, config.PatchLogPort);
            Assert.Equal("http://127.0.0.1:18090/trace", config.UnityEventLogAddress);
            Assert.Equal(new[] { "127.0.0.1" }, config.FtpServerIPs);
            Assert.Equal(new[] { 18021 }, config.FtpServerPorts);
            Assert.Equal(new[] { "http://127.0.0.1:18080/" }, config.HttpServerIPs);
        }

        [Fact]
        public void BrokenSettingsTableThrowsCSVException()
        {
            string dir = TestPaths.NewFolder();
            File.WriteAllText(Path.Combine(dir, "Config.csv"), "Version,1,4\n");
            Assert.Throws<CSVException>(() => new Config(Path.Combine(dir, "Config.csv")));
            Assert.Throws<CSVException>(() => new Config(Path.Combine(dir, "missing.csvZ")));
        }
    }
}
