/*
 * Tests the settings, login server and delete table readers against text written to fresh
 * temporary folders, often LZSS-compressed first. Compressed copies get a trailing Z on the file
 * name, and the readers accept both forms. The login server test also drives the static
 * selected-server value on Program, so the order of its calls matters.
 */
using System;
using System.IO;
using System.Text;
using DoPatch.PatchException;
using DoPatch.Tables;
using DoPatch.Tools;
using Xunit;

namespace DoPatch.Tests
{
    public class TablesTests
    {
        /// <summary>
        /// Points at the settings table kept with the project sources; the first test's expected
        /// values come from that file.
        /// </summary>
        static readonly string settingsTable = Path.Combine(TestPaths.Source, "Config.csv");

        /// <summary>
        /// Writes the text as Big5 bytes into a new folder on each call, so repeated names never
        /// clash. With compress set, it returns the LZSS-encoded copy at path plus Z instead of the
        /// plain file.
        /// </summary>
        static string Write(string name, string text, bool compress)
        {
            string path = Path.Combine(TestPaths.NewFolder(), name);
            File.WriteAllBytes(path, Encoding.GetEncoding("big5").GetBytes(text));
            if (compress)
            {
                LZSS.Instance.EncodeFile(path, path + "Z");
                return path + "Z";
            }
            return path;
        }

        [Fact]
        public void SettingsTableReadsRowsAndBlocksPlainAndCompressed()
        {
            // Reads the same content twice, once from the source file and once compressed, so both
            // load paths must yield identical values.
            foreach (string path in new[] { settingsTable, Write("Config.csv", File.ReadAllText(settingsTable), true) })
            {
                Config config = new Config(path);
                // The table name is the file name as given, including the Z suffix of the
                // compressed copy.
                Assert.Equal(Path.GetFileName(path), config.ConfigTableName);
                Assert.Equal("DO.exe", config.ExecuteProgram);
                Assert.Equal(18021, config.PatchLogPort);
                Assert.Equal("http://127.0.0.1:18090/trace", config.UnityEventLogAddress);
                Assert.Equal(new[] { "127.0.0.1" }, config.FtpServerIPs);
                Assert.Equal(new[] { 18021 }, config.FtpServerPorts);
                Assert.Equal(new[] { "http://127.0.0.1:18080/" }, config.HttpServerIPs);
            }
        }

        [Fact]
        public void BrokenSettingsTableThrowsCSVException()
        {
            // Three failures all surface as CSVException: a table holding only a version row, a
            // file that does not exist, and a Z file overwritten with arbitrary bytes.
            Assert.Throws<CSVException>(() => new Config(Write("Config.csv", "Version,1,4\n", false)));
            Assert.Throws<CSVException>(() => new Config(Path.Combine(TestPaths.NewFolder(), "missing.csvZ")));
            string damaged = Write("Config.csv", File.ReadAllText(settingsTable), true);
            File.WriteAllBytes(damaged, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
            Assert.Throws<CSVException>(() => new Config(damaged));
        }

        /// <summary>
        /// The placeholder is the BoolSelectGroup mode. Each row's last field has four
        /// space-separated parts, and the third and fourth are the Unity IP and port.
        /// </summary>
        const string loginTable = "Version,1,2,2026/12/14\nBoolSelectGroup,{0}\nLoginServer,2\n1,One,10.0.0.1 1 127.0.0.1 7001\n2,Two,10.0.0.2 2 127.0.0.1 7002\n";

        [Fact]
        public void LoginServerModesChooseTheServer()
        {
            // Mode 0 ignores the selection: with server 1 selected, it still returns the first
            // row.
            LoginServer first = new LoginServer(Write("loginserver.csv", string.Format(loginTable, 0), true));
            Program.SetSelectedServer(1);
            Assert.Equal("10.0.0.1 1 127.0.0.1 7001", first.GetLoginServerIP());
            Assert.Equal("7001", first.GetUnityLoginServerPort());

            // Mode 1 uses the selection as a zero-based row index, so 1 picks the second row.
            LoginServer chosen = new LoginServer(Write("loginserver.csv", string.Format(loginTable, 1), false));
            Assert.Equal(new[] { "One", "Two" }, Array.ConvertAll(chosen.LoginServerInfos, i => i.ServerName));
            Program.SetSelectedServer(1);
            Assert.Equal("10.0.0.2 2 127.0.0.1 7002", chosen.GetLoginServerIP());
            Assert.Equal("127.0.0.1", chosen.GetUnityLoginServerIP());

            // An out-of-range choice falls back to the first server and resets the choice.
            Program.SetSelectedServer(5);
            Assert.Equal("10.0.0.1 1 127.0.0.1 7001", chosen.GetLoginServerIP());
            Assert.Equal(0, Program.selectedServer);

            // Mode 3 is rejected when an address is asked for, not when the table is read.
            LoginServer group = new LoginServer(Write("loginserver.csv", string.Format(loginTable, 3), false));
            Assert.Throws<NotSupportedException>(() => group.GetLoginServerIP());
        }

        [Fact]
        public void LoginServerRejectsBrokenTables()
        {
            // The header name must match exactly, the declared row count must match the rows
            // present, and each address needs all four parts.
            Assert.Throws<CSVException>(() => new LoginServer(Write("loginserver.csv", "Version,1,2,x\nLoginServer1,1\n", false)));
            Assert.Throws<CSVException>(() => new LoginServer(Write("loginserver.csv", "Version,1,2,x\nLoginServer,3\n1,One,1 2 3 4\n", false)));
            Assert.Throws<CSVException>(() => new LoginServer(Write("loginserver.csv", "Version,1,2,x\nLoginServer,1\n1,One,10.0.0.1 1\n", false)));
        }

        [Fact]
        public void DelTableReadsAddressesLimitsAndDeleteList()
        {
            // Keys use a space-colon-space separator, and a semicolon line fills SEMI_WEB_ADDRESS.
            // The unspaced line is not taken. After the blank line, each path becomes a delete
            // entry with its leading .\ removed.
            string text = "WEB_ADDRESS : http://127.0.0.1/news\n;WEB_ADDRESS : http://127.0.0.1/old\nWEB_ADDRESS_REGISTER : http://127.0.0.1/register\n"
                + "MAX_DOWNLOAD_MB : 30\nWEB_ADDRESS:no space\n\n.\\old.txt\n.\\data\\old.dat\n";
            foreach (bool compress in new[] { false, true })
            {
                DelTable table = new DelTable(Write("god_del.txt", text, compress));
                Assert.Equal("http://127.0.0.1/news", table.WEB_ADDRESS);
                Assert.Equal("http://127.0.0.1/old", table.SEMI_WEB_ADDRESS);
                Assert.Equal("http://127.0.0.1/register", table.WEB_ADDRESS_REGISTER);
                Assert.Equal(30, table.MAX_DOWNLOAD_MB);
                Assert.Equal(new[] { "old.txt", "data\\old.dat" }, table.DeleteList);
            }
            // With no delete lines the list stays null rather than empty. A non-numeric limit
            // throws FormatException, not CSVException.
            Assert.Null(new DelTable(Write("god_del.txt", "WEB_ADDRESS : x\n", false)).DeleteList);
            Assert.Throws<FormatException>(() => new DelTable(Write("god_del.txt", "MAX_DOWNLOAD_MB : many\n", false)));
        }
    }
}
