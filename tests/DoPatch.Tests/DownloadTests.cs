using System;
using System.IO;
using System.Reflection;
using DoPatch.Data;
using DoPatch.PatchException;
using DoPatch.Tools;
using Xunit;

namespace DoPatch.Tests
{
    /// <summary>
    /// The checks that downloads, packages and the delete list rest on. They run in a game
    /// folder of their own, as the program does, against the local patch server.
    /// </summary>
    [Collection("window")]
    public class DownloadTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the directory from
        /// before the change and Dispose can restore it.
        /// </summary>
        readonly string previous = Directory.GetCurrentDirectory();
        readonly string dir = TestPaths.NewFolder();
        const string server = "http://127.0.0.1:18080/";

        /// <summary>
        /// Tests in the "window" collection never run in parallel, which matters because each one
        /// changes the process's current directory.
        /// </summary>
        public DownloadTests()
        {
            Directory.SetCurrentDirectory(dir);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previous);
        }

        static CRCData Listed(string file)
        {
            // Files in the game folder itself are keyed under the empty DIR.
            return CRCTxtTool.ReadCRCFile(Path.Combine(LocalServers.Served, "god_crc_p.txt"))[""][file];
        }

        [Fact]
        public void DownloadChecksSizeAndCRCAgainstTheList()
        {
            CRCData license = Listed("license.txt");
            var connector = new HttpDownloadConnector(0);
            connector.Download(DownloadType.PackageSourceDownload, server, license.SIZE, "", "license.txt", ".\\", 0, license.CRC);
            Assert.Equal(File.ReadAllBytes(Path.Combine(LocalServers.Served, "Data", "license.txt")), File.ReadAllBytes(Path.Combine(dir, "license.txt")));

            // Removed so the next download starts without the file.
            File.Delete(Path.Combine(dir, "license.txt"));
            // One byte over the listed size, or a CRC off by one, must each be rejected.
            Assert.Throws<DownloadException>(() => connector.Download(DownloadType.PackageSourceDownload, server, license.SIZE + 1, "", "license.txt", ".\\", 0, license.CRC));
            File.Delete(Path.Combine(dir, "license.txt"));
            Assert.Throws<DownloadException>(() => connector.Download(DownloadType.PackageSourceDownload, server, license.SIZE, "", "license.txt", ".\\", 0, license.CRC + 1));
        }

        [Fact]
        public void DownloadStaysInsideTheGameFolder()
        {
            var connector = new HttpDownloadConnector(0);
            // A DIR that climbs out of the game folder is refused before any folder is made.
            Assert.Throws<DownloadException>(() => connector.Download(DownloadType.PackageSourceDownload, server, 0, "../../outside", "license.txt", ".\\"));
            Assert.False(Directory.Exists(Path.Combine(dir, "..", "..", "outside")));
            Assert.True(connector.TryConnectServer(server));
            Assert.False(connector.TryConnectServer("http://127.0.0.1:18089/"));
            // GetRandomServer gives the index of a server that answers, or -1 when none does.
            Assert.Equal(0, connector.GetRandomServer(new[] { server }));
            Assert.Equal(-1, connector.GetRandomServer(new[] { "http://127.0.0.1:18089/" }));
        }

        [Fact]
        public void PackageWithAnEntryOutsideTheGameFolderIsNotUnpacked()
        {
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("music/ok.txt", "inside");
                zip.AddEntry("../escaped.txt", "outside");
                zip.Save(Path.Combine(dir, "bad.zip"));
            }
            // The whole package is refused: even the entry inside the folder must not be written.
            Assert.ThrowsAny<IOException>(() => new Zipper(0).ExtractToDirectory("", "bad.zip"));
            Assert.False(File.Exists(Path.Combine(dir, "..", "escaped.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "music", "ok.txt")));

            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("music/ok.txt", "inside");
                zip.Save(Path.Combine(dir, "good.zip"));
            }
            new Zipper(0).ExtractToDirectory("", "good.zip");
            Assert.Equal("inside", File.ReadAllText(Path.Combine(dir, "music", "ok.txt")));
        }

        [Fact]
        public void DeleteListIsBoundToTheGameFolder()
        {
            // IsInGameFolder is private and static and reached by name, so renaming it breaks this
            // test.
            MethodInfo isInGameFolder = typeof(MainForm).GetMethod("IsInGameFolder", BindingFlags.NonPublic | BindingFlags.Static);
            Func<string, bool> inside = path => (bool)isInGameFolder.Invoke(null, new object[] { path });
            Assert.True(inside("old_file.txt"));
            Assert.True(inside("data/old.dat"));
            Assert.False(inside("../old_file.txt"));
            Assert.False(inside("/etc/passwd"));
            // The game folder itself is not a path that may be deleted.
            Assert.False(inside("."));
        }
    }
}
