/*
 * Tests CRC list tables, LZSS, path joining and registry reads. List builds the two-level
 * dictionary, keyed by directory and then file name, that CRCTxtTool writes and CRCTable reads
 * back and compares. CreateCRCFile writes into the current directory, so tests switch to a fresh
 * folder and restore the old one in finally. They detach from the static progress event the same
 * way, so no handler outlives its test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DoPatch.Data;
using DoPatch.PatchException;
using DoPatch.Tables;
using DoPatch.Tools;
using Xunit;

namespace DoPatch.Tests
{
    public class ToolsTests
    {
        /// <summary>
        /// A repeated file name within one directory makes Dictionary.Add throw, so each CRCData
        /// must be unique per DIR.
        /// </summary>
        static Dictionary<string, Dictionary<string, CRCData>> List(params CRCData[] datas)
        {
            var list = new Dictionary<string, Dictionary<string, CRCData>>();
            foreach (CRCData data in datas)
            {
                if (!list.ContainsKey(data.DIR))
                {
                    list.Add(data.DIR, new Dictionary<string, CRCData>());
                }
                list[data.DIR].Add(data.FILE, data);
            }
            return list;
        }

        [Fact]
        public void CRCListsReadBackWhatIsWrittenPlainAndCompressed()
        {
            // A CRC above int.MaxValue and a non-ASCII name in a subdirectory check that both
            // survive a write and a read.
            var written = List(new CRCData("", "DO.exe", 4608, 4000000000, "Mon Dec 14 05:59:12 2026"),
                               new CRCData("\\unity", "遊戲.exe", 12, 7, "Tue Dec 15 01:02:03 2026"));
            string dir = TestPaths.NewFolder();
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                CRCTxtTool.CreateCRCFile(written, CRCTable.CRCTableType.ServerCRCTable_Patch, ".\\");
                CRCTxtTool.CreateCRCFile(written, CRCTable.CRCTableType.ClientLzssCRCTable, ".\\");
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
            // The table type decides the output name and format: the patch server table is plain,
            // while the client LZSS table begins with bytes 05 16.
            Assert.NotEqual(0x05, File.ReadAllBytes(Path.Combine(dir, "god_crc_p.txt"))[0]);
            Assert.Equal(new byte[] { 0x05, 0x16 }, File.ReadAllBytes(Path.Combine(dir, "client.godZ")).Take(2));
            foreach (var table in new[] { new CRCTable(Path.Combine(dir, "god_crc_p.txt")), new CRCTable(Path.Combine(dir, "client.godZ")) })
            {
                foreach (CRCData data in written.Values.SelectMany(d => d.Values))
                {
                    CRCData read = table.Datas[data.DIR][data.FILE];
                    Assert.Equal(new object[] { data.DIR, data.FILE, data.SIZE, data.CRC, data.DATE }, new object[] { read.DIR, read.FILE, read.SIZE, read.CRC, read.DATE });
                }
            }
            // A row with an empty first field and only three columns is rejected with
            // CheckException.
            File.WriteAllText(Path.Combine(dir, "broken.txt"), ",DO.exe,12\n");
            Assert.Throws<CheckException>(() => new CRCTable(Path.Combine(dir, "broken.txt")));
        }

        [Fact]
        public void CreateCRCFileMeasuresTheFilesTheServerListNames()
        {
            string dir = TestPaths.NewFolder();
            File.WriteAllText(Path.Combine(dir, "here.txt"), "local file");
            byte[] bytes = File.ReadAllBytes(Path.Combine(dir, "here.txt"));
            var events = new List<string>();
            System.Action<object> done = o => events.Add(((CreateCRCTxtInfo)o).NowProgress + "/" + ((CreateCRCTxtInfo)o).AllProgress);
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            CRCTxtTool.evt_CreateDone += done;
            try
            {
                // The server table type writes god_crc.txt from the given list. The path overload
                // then builds a client table from it by measuring the local files.
                CRCTxtTool.CreateCRCFile(List(new CRCData("", "here.txt", 1, 1, "x"), new CRCData("", "gone.txt", 5, 5, "x")), CRCTable.CRCTableType.ServerCRCTable, ".\\");
                CRCTxtTool.CreateCRCFile(".\\god_crc.txt", CRCTable.CRCTableType.ClientCRCTable, ".\\");
            }
            finally
            {
                CRCTxtTool.evt_CreateDone -= done;
                Directory.SetCurrentDirectory(previous);
            }
            // Entries sit under the empty directory key. here.txt gets its real CRC and size,
            // while gone.txt, absent on disk, is kept with CRC 0.
            var client = new CRCTable(Path.Combine(dir, "client.god")).Datas[""];
            Assert.Equal(CRC32Checker.CalCRC(bytes, bytes.Length, 0), client["here.txt"].CRC);
            Assert.Equal(bytes.Length, client["here.txt"].SIZE);
            Assert.Equal(0u, client["gone.txt"].CRC);
            // Across both calls the static event fires twice, reporting 1/2 then 2/2.
            Assert.Equal(new[] { "1/2", "2/2" }, events);
        }

        [Fact]
        public void CompareCRCKeepsMissingAndChangedFiles()
        {
            var server = List(new CRCData("", "same", 1, 1, ""), new CRCData("", "changed", 1, 2, ""), new CRCData("", "new", 1, 3, ""), new CRCData("\\unity", "u", 1, 4, ""));
            var client = List(new CRCData("", "same", 1, 1, ""), new CRCData("", "changed", 1, 9, ""));
            // Keeps server entries that the client lacks or holds with a different CRC: same is
            // dropped, changed and new stay, and a directory missing from the client keeps all its
            // files.
            var changed = CRCTable.CompareCRC(server, client);
            // Keys are sorted because dictionary enumeration order is not guaranteed.
            Assert.Equal(new[] { "changed", "new" }, changed[""].Keys.OrderBy(k => k));
            Assert.Equal(new[] { "u" }, changed["\\unity"].Keys);
        }

        [Fact]
        public void LZSSRestoresWhatItEncodesAndRejectsOtherData()
        {
            byte[] text = System.Text.Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("patch log line 更新\r\n", 300)));
            List<byte> encoded, decoded;
            LZSS.Instance.Encode(text, out encoded);
            Assert.True(encoded.Count < text.Length);
            Assert.True(LZSS.Instance.Decode(encoded.ToArray(), out decoded));
            Assert.Equal(text, decoded);
            var stream = new MemoryStream(encoded.ToArray());
            // The stream is left at its end, so DecodeToStream is expected to read from the start
            // whatever the position.
            stream.Seek(0, SeekOrigin.End);
            Stream fromStream;
            Assert.True(LZSS.Instance.DecodeToStream(stream, out fromStream));
            Assert.Equal(text, ((MemoryStream)fromStream).ToArray());
            // Cutting the last byte or feeding arbitrary bytes makes Decode return false instead
            // of throwing.
            encoded.RemoveAt(encoded.Count - 1);
            Assert.False(LZSS.Instance.Decode(encoded.ToArray(), out decoded));
            Assert.False(LZSS.Instance.Decode(new byte[] { 1, 2, 3, 4, 5, 6, 7 }, out decoded));
        }

        [Fact]
        public void PathToolJoinsServerAndLocalPaths()
        {
            // URLCombine turns backslashes into slashes, skips empty parts and a ./ part, and
            // percent-escapes non-ASCII names.
            Assert.Equal("http://127.0.0.1:18080/Data/unity/wedo.exe", PathTool.URLCombine("http://127.0.0.1:18080/", @"\Data", @"\unity", "wedo.exe"));
            Assert.Equal("http://127.0.0.1:18080/Data/DO.exe", PathTool.URLCombine("http://127.0.0.1:18080/", @"\Data", "", "DO.exe"));
            Assert.Equal("http://h/Data/%b9C.txt", PathTool.URLCombine("http://h/", @"\Data", "\u904a.txt"));
            Assert.Equal("http://h/", PathTool.URLCombine("http://h/", "./"));
            // PathCombine ignores an empty or lone-backslash part, avoids doubled separators, and
            // drops a leading backslash from the result, as in unity\guid.sav.
            Assert.Equal(".\\", PathTool.PathCombine(".\\", "\\"));
            Assert.Equal(".\\", PathTool.PathCombine(".\\", ""));
            Assert.Equal(".\\unity\\wedo.exe", PathTool.PathCombine(PathTool.PathCombine(".\\", "\\unity"), "wedo.exe"));
            Assert.Equal("unity\\guid.sav", PathTool.PathCombine("\\unity", "guid.sav"));
            Assert.Equal("DO.exe", PathTool.PathCombine("", "DO.exe"));
        }

        [Fact]
        public void ReadingAMissingRegistryValueCreatesNoKey()
        {
            // A random subkey under a test-only path makes sure the value is missing, and the
            // check after the read shows the failed read left no key behind.
            string path = "Software\\DoPatchTests\\" + System.Guid.NewGuid().ToString("N");
            object value;
            Assert.False(RegistTool.GetValue(Microsoft.Win32.Registry.CurrentUser, path, "WindowIdx", out value));
            Assert.Null(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path));
        }
    }
}
