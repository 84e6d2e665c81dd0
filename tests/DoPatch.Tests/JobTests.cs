using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DoPatch.Tables;
using DoPatch.Tools;
using Xunit;

namespace DoPatch.Tests
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md: DoPatch.exe runs in a window under Xvfb against the
    /// local stand-ins, and the test reads what it leaves behind.
    /// </summary>
    [Collection("window")]
    public class JobTests
    {
        // Points in MainForm's coordinates (MainForm.Designer.cs).
        const int startGameX = 791, startGameY = 531, checkAllX = 897, checkAllY = 568;
        /// <summary>
        /// Clicks land at these points, so moving a control in MainForm needs the matching change
        /// here.
        /// </summary>
        const int exitX = 971, exitY = 115, licenseX = 430, licenseY = 628, agreeX = 261, agreeY = 631;
        const int createAccountX = 897, createAccountY = 477, licenseCloseX = 540, licenseCloseY = 576;

        /// <summary>
        /// Read afresh on every use, so polling sees events as they arrive.
        /// </summary>
        static string EventsLog { get { return Patcher.Read(Path.Combine(LocalServers.Root, "run", "events.log")); } }

        /// <summary>Where Mono keeps the patcher's registry key Software\DALVEREX\IDO.</summary>
        static string Ido(Patcher patcher)
        {
            return Path.Combine(patcher.Home, ".mono", "registry", "CurrentUser", "software", "dalverex", "ido");
        }

        static string DeviceId(Patcher patcher)
        {
            string values = File.ReadAllText(Path.Combine(Ido(patcher), "values.xml"));
            // Takes the first DeviceID string value; gives an empty string when no such value is
            // stored.
            return Regex.Match(values, "\"DeviceID\"\\s*type=\"string\">([^<]+)<").Groups[1].Value;
        }

        /// <summary>
        /// The log keeps events from earlier runs, so callers compare the count before and after a
        /// start.
        /// </summary>
        static int StartEvents { get { return Patcher.Count(EventsLog, "\"log2\":\"Start\""); } }

        /// <summary>The names of the windows on the display (xdotool's search takes no CJK names).</summary>
        static string Windows { get { return Patcher.Xdotool("search --onlyvisible --name . getwindowname %@"); } }

        static uint Crc(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            // Seed 0 over the whole file, matching the client tables, which the exit test compares
            // against.
            return CRC32Checker.CalCRC(bytes, bytes.Length, 0);
        }

        [Fact]
        public void StartLogsSystemDetailsSendsStartEventAndOpensTheWindow()
        {
            using (var patcher = new Patcher())
            {
                int startEvents = StartEvents;
                patcher.Start();
                // System details must already be logged when the first download begins.
                patcher.WaitLog("FirstDownload開始");
                Assert.Contains("硬碟空間: ", patcher.Log);
                Assert.Matches("記憶體空間: [0-9.]+ [KMGT]?B/ [0-9.]+ [KMGT]?B", patcher.Log);
                patcher.WaitLog("當前連上的Server序號:0號");
                // The start event arrives after a delay, so the count is polled instead of checked
                // once.
                Assert.True(Patcher.Until(() => StartEvents > startEvents, 10));
                Assert.Contains("MainForm", Windows);
            }
            using (var patcher = new Patcher())
            {
                // The patch server answers a posted event with an error status: the event stays
                // queued and the patcher runs on.
                File.WriteAllText(patcher["Refused.csv"], File.ReadAllText(Path.Combine(TestPaths.Source, "Config.csv")).Replace("http://127.0.0.1:18090/trace", "http://127.0.0.1:18080/trace"));
                patcher.Start("step", "Refused.csv");
                patcher.WaitLog("SendLog Fail: The remote server returned an error");
                // The refused event must not keep the patch from finishing.
                patcher.WaitPatched();
            }
        }

        [Fact]
        public void PatchDownloadsWhatDiffersUnpacksPackagesAndDeletesListedFiles()
        {
            using (var patcher = new Patcher())
            {
                // Placed before the start so the delete list has a file to remove.
                File.WriteAllText(patcher["old_file.txt"], "from an older version");
                patcher.Start();
                patcher.WaitPatched();
                string data = Path.Combine(LocalServers.Served, "Data");
                foreach (string file in new[] { "DO.exe", "gamedata.txt", "license.txt", "loginserver.csvZ", "Update_adv.exe" })
                {
                    Assert.Equal(Crc(Path.Combine(data, file)), Crc(patcher[file]));
                }
                Assert.Equal(Crc(Path.Combine(data, "unity", "wedo.exe")), Crc(Path.Combine(patcher.Dir, "unity", "wedo.exe")));
                Assert.True(File.Exists(Path.Combine(patcher.Dir, "music", "theme.txt")));
                // The package itself is gone once it has been unpacked.
                Assert.False(File.Exists(patcher["music.zip"]));
                Assert.False(File.Exists(patcher["old_file.txt"]));
                // A normal patch leaves no _DoPatch.exe behind; that name is what the self-update
                // hands over.
                Assert.False(File.Exists(patcher["_DoPatch.exe"]));
                Assert.DoesNotContain("錯誤", patcher.Log);
            }
        }

        [Fact]
        public void SelfUpdateHandsTheNewerPatcherToTheUpdater()
        {
            using (var patcher = new Patcher(newerPatcher: false))
            {
                patcher.Start();
                patcher.WaitLog("目前版號較舊");
                // Enter answers the prompt that follows the older-version message.
                Patcher.PressEnter();
                patcher.WaitExit();
                // The updater gets the new patcher as _DoPatch.exe, together with the game and
                // settings file names.
                Assert.True(Patcher.Until(() => patcher.StandIn.Contains("Update_adv.exe patch DoPatch.exe _DoPatch.exe DO.exe Config.csvZ"), 10), patcher.StandIn);
                Assert.Equal(Crc(Path.Combine(LocalServers.Served, "Data", "DoPatch.exe")), Crc(patcher["_DoPatch.exe"]));
            }
        }

        [Fact]
        public void StartGameRunsTheGameWithTheLoginServerAndWindowFlag()
        {
            using (var patcher = new Patcher())
            {
                patcher.Start();
                patcher.WaitPatched();
                Patcher.Click(startGameX, startGameY);
                patcher.WaitExit();
                // The last argument is the window flag; the rest come from the chosen login
                // server.
                Assert.True(Patcher.Until(() => patcher.StandIn.Contains("DO.exe 127.0.0.1 2594 127.0.0.1 7001 0"), 10), patcher.StandIn);
                Assert.True(Patcher.Until(() => EventsLog.Contains("\"log2\":\"GameStart\""), 10));
            }
        }

        [Fact]
        public void ChoicesSavedAtGameStartAreReadAtTheNextStart()
        {
            using (var patcher = new Patcher())
            {
                string ido = Ido(patcher);
                Directory.CreateDirectory(ido);
                File.WriteAllText(Path.Combine(ido, "values.xml"),
                    "<values>\n<value name=\"WindowIdx\"\ntype=\"int\">0</value>\n<value name=\"SelectIndex\"\ntype=\"int\">1</value>\n</values>\n");
                patcher.Start();
                patcher.WaitPatched();
                Patcher.Click(startGameX, startGameY);
                patcher.WaitExit();
                Assert.True(Patcher.Until(() => patcher.StandIn.Contains("DO.exe 127.0.0.1 2595 127.0.0.1 7002 1"), 10), patcher.StandIn);
                string values = File.ReadAllText(Path.Combine(ido, "values.xml"));
                // Starting the game writes the choices back as they were read.
                Assert.Matches("\"SelectIndex\"\\s*type=\"int\">1<", values);
                Assert.Matches("\"WindowIdx\"\\s*type=\"int\">0<", values);
            }
        }

        [Fact]
        public void RepairChecksEveryFileAgainAndMendsAChangedOne()
        {
            using (var patcher = new Patcher())
            {
                patcher.Start();
                patcher.WaitPatched();
                // Changed after patching, so only the full check can find it.
                File.WriteAllText(patcher["gamedata.txt"], "changed by the player");
                Patcher.Click(checkAllX, checkAllY);
                Patcher.PressEnter();
                patcher.WaitLog("DelectCRCTable完成");
                // The second DoExeDownload start is the one the repair brings about.
                patcher.WaitLog("DoExeDownload開始", 2);
                Assert.True(Patcher.Until(() => Crc(patcher["gamedata.txt"]) == Crc(Path.Combine(LocalServers.Served, "Data", "gamedata.txt")), 10));
            }
        }

        [Fact]
        public void RetryStartsThePatchAgainAfterAConnectionError()
        {
            using (var patcher = new Patcher())
            {
                File.WriteAllText(patcher["Closed.csv"], File.ReadAllText(Path.Combine(TestPaths.Source, "Config.csv")).Replace("http://127.0.0.1:18080/", "http://127.0.0.1:18089/"));
                patcher.Start("step", "Closed.csv");
                // With the server's port closed the first attempt fails; the retry may take up to
                // 90.
                patcher.WaitLog("嘗試自動重試", 1, 90);
                // A second FirstDownload start shows the patch really began again.
                patcher.WaitLog("FirstDownload開始", 2);
            }
        }

        [Fact]
        public void TermsMustBeAcceptedBeforeTheGameStarts()
        {
            using (var patcher = new Patcher())
            {
                patcher.Start();
                patcher.WaitPatched();
                Patcher.Click(licenseX, licenseY);
                // Opening the terms must bring up their window before it is closed.
                Assert.True(Patcher.Until(() => Patcher.Count(Windows, "服務條款") == 2, 10), Windows);
                Patcher.Click(licenseCloseX, licenseCloseY);
                Patcher.Click(agreeX, agreeY);
                Patcher.Click(startGameX, startGameY);
                // This click must not start the game; a confirmation window appears instead.
                Assert.True(Patcher.Until(() => Windows.Contains("確認"), 10), Windows);
                Assert.DoesNotContain("DO.exe", patcher.StandIn);
            }
        }

        [Fact]
        public void CreateAccountOpensTheRegisterPage()
        {
            using (var patcher = new Patcher())
            {
                // xdg-open hands the page to $BROWSER: the test's browser notes it.
                File.WriteAllText(Path.Combine(patcher.Home, "browser"), "#!/bin/sh\necho \"$@\" > \"$HOME/opened.txt\"\n");
                Patcher.Run("chmod", "+x " + Path.Combine(patcher.Home, "browser"), null, null);
                patcher.Start();
                patcher.WaitPatched();
                Patcher.Click(createAccountX, createAccountY);
                string opened = Path.Combine(patcher.Home, "opened.txt");
                // Mono 6.8 here refuses to hand a web address to xdg-open ("Cannot find the
                // specified file"); then the program's own warning is what shows the click.
                Assert.True(Patcher.Until(() => File.Exists(opened) || patcher.Log.Contains("開啟創建帳號網頁失敗:Cannot find the specified file"), 10), patcher.Log);
                if (File.Exists(opened))
                {
                    Assert.Equal("http://127.0.0.1:18080/web/register.html", File.ReadAllText(opened).Trim());
                }
            }
        }

        [Fact]
        public void ExitWritesClientListsUploadsTheLogAndSendsTheStopEvent()
        {
            using (var patcher = new Patcher())
            {
                patcher.Start();
                patcher.WaitPatched();
                Patcher.Click(exitX, exitY);
                patcher.WaitExit();
                // The client list records the CRC of the file as it is on disk at exit.
                Assert.Equal(Crc(patcher["gamedata.txt"]), new CRCTable(patcher["client.godZ"]).Datas[""]["gamedata.txt"].CRC);
                // The patch list includes an entry for the compressed CRC table itself.
                Assert.Contains("god_crc.txtz", new CRCTable(patcher["client_p.godZ"]).Datas[""].Keys);
                Assert.True(File.Exists(patcher["client_s.godZ"]));
                // The log is uploaded under the device's ID.
                string uploaded = Path.Combine(LocalServers.Root, "run", "ftp", DeviceId(patcher) + ".txtZ");
                Assert.True(File.Exists(uploaded));
                Stream log;
                Assert.True(LZSS.Instance.DecodeToStream(uploaded, out log));
                Assert.Contains("Patch程式結束", new StreamReader(log).ReadToEnd());
                // The Stop event carries no log3 or log4, and its line names this device.
                Assert.True(Patcher.Until(() => EventsLog.Contains("\"log2\":\"Stop\",\"log3\":null,\"log4\":null,\"date\"") && EventsLog.Split('\n').Any(l => l.Contains("Stop") && l.Contains(DeviceId(patcher))), 10));
            }
        }

        [Fact]
        public void DraggingTheWindowMovesIt()
        {
            using (var patcher = new Patcher())
            {
                patcher.Start();
                patcher.WaitLog("FirstDownload開始");
                // Only the first window with that name is tracked.
                string window = Patcher.Xdotool("search --name MainForm").Trim().Split('\n')[0];
                string before = Patcher.Xdotool("getwindowgeometry " + window);
                Patcher.Drag(540, 60, 60, 40);
                // The move is applied after the drag returns, so the change is polled before the
                // position is checked.
                Assert.True(Patcher.Until(() => Patcher.Xdotool("getwindowgeometry " + window) != before, 5), before);
                Assert.Contains("Position: 160,80", Patcher.Xdotool("getwindowgeometry " + window));
            }
        }
    }
}
