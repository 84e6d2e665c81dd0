using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace DoPatch.Tests
{
    /// <summary>
    /// Sets the local stand-ins going once (stubs/serve.sh: patch server, log FTP server, event
    /// receiver, Xvfb on :99) for the tests that run DoPatch.exe in a window.
    /// </summary>
    public class LocalServers
    {
        /// <summary>
        /// Root is the folder above TestPaths.Source, and Served is its run/served folder.
        /// </summary>
        public static readonly string Root = Path.GetDirectoryName(TestPaths.Source);
        public static readonly string Served = Path.Combine(Root, "run", "served");

        public LocalServers()
        {
            // No output capture and no extra environment; an exit code other than 0 fails the
            // fixture's construction, so every test in the collection fails with it.
            Assert.Equal(0, Patcher.Run("bash", Path.Combine(Root, "stubs", "serve.sh"), null, null));
        }
    }

    /// <summary>
    /// Tests marked with Collection("window") share one LocalServers, so serve.sh runs once for all
    /// of them.
    /// </summary>
    [CollectionDefinition("window")]
    public class WindowCollection : ICollectionFixture<LocalServers>
    {
    }

    /// <summary>
    /// A game folder of its own (with its own HOME, so its own registry) and DoPatch.exe run there
    /// under Mono on Xvfb, the way the start command runs it.
    /// </summary>
    public sealed class Patcher : IDisposable
    {
        // MainForm is 1080x720 and centred on Xvfb's 1280x800 screen.
        const int formLeft = 100, formTop = 40;
        /// <summary>
        /// Each Patcher gets two folders of its own, so game files and the HOME-based registry are
        /// not shared between tests.
        /// </summary>
        public readonly string Dir = TestPaths.NewFolder();
        public readonly string Home = TestPaths.NewFolder();
        Process process;

        /// <param name="newerPatcher">lay the served patcher (no self-update) or the built one</param>
        public Patcher(bool newerPatcher = true)
        {
            string bin = Path.Combine(TestPaths.Source, "bin", "Debug", "net48");
            // Contains rather than equality, so any file whose name holds DoPatch.exe is copied
            // too, such as DoPatch.exe.config.
            foreach (string file in Directory.GetFiles(bin).Where(f => f.EndsWith(".dll") || f.Contains("DoPatch.exe")))
            {
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            }
            if (newerPatcher)
            {
                // Overwrite is needed because the built DoPatch.exe was copied just above; Served
                // ends with a separator, so plain concatenation gives Data/DoPatch.exe.
                File.Copy(Served + "DoPatch.exe", Path.Combine(Dir, "DoPatch.exe"), true);
            }
            File.Copy(Served + "Config.csvZ", Path.Combine(Dir, "Config.csvZ"));
        }

        static string Served { get { return Path.Combine(LocalServers.Served, "Data") + Path.DirectorySeparatorChar; } }

        public string this[string file] { get { return Path.Combine(Dir, file); } }

        /// <summary>
        /// Empty while the log is missing, so Count sees 0 and polling keeps going instead of
        /// throwing.
        /// </summary>
        public string Log { get { return File.Exists(this["patchLog.txt"]) ? Read(this["patchLog.txt"]) : string.Empty; } }

        public string StandIn { get { return File.Exists(this["standin.log"]) ? File.ReadAllText(this["standin.log"]) : string.Empty; } }

        public void Start(params string[] args)
        {
            // Arguments are joined with spaces and not quoted, so an argument holding a space
            // reaches DoPatch as two.
            var info = new ProcessStartInfo("mono", "DoPatch.exe " + string.Join(" ", args)) { WorkingDirectory = Dir, UseShellExecute = false };
            info.EnvironmentVariables["DISPLAY"] = ":99";
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables["BROWSER"] = Path.Combine(Home, "browser");
            process = Process.Start(info);
        }

        /// <summary>Waits until patchLog.txt holds text count times.</summary>
        public void WaitLog(string text, int count = 1, int seconds = 60)
        {
            Assert.True(Until(() => Count(Log, text) >= count, seconds), "patchLog.txt never showed " + text + ":\n" + Log);
        }

        /// <summary>Waits for the patch job to end: DoExeDownload is its last step.</summary>
        public void WaitPatched()
        {
            WaitLog("DoExeDownload開始");
            Thread.Sleep(2000);
        }

        public void WaitExit()
        {
            Assert.True(process.WaitForExit(30000), "DoPatch.exe did not close:\n" + Log);
        }

        /// <summary>Clicks a point given in MainForm's coordinates.</summary>
        public static void Click(int x, int y)
        {
            // MainForm's origin is (100,40) on the 1280x800 screen, so Click(10,20) clicks the
            // screen point (110,60).
            Xdotool(string.Format("mousemove {0} {1} click 1", formLeft + x, formTop + y));
        }

        public static void Drag(int x, int y, int dx, int dy)
        {
            // Passes through the midpoint with integer halving, so Drag(0,0,40,20) moves from
            // (100,40) through (120,50) to (140,60).
            Xdotool(string.Format("mousemove {0} {1} mousedown 1 mousemove {2} {3} mousemove {4} {5} mouseup 1",
                formLeft + x, formTop + y, formLeft + x + dx / 2, formTop + y + dy / 2, formLeft + x + dx, formTop + y + dy));
        }

        /// <summary>Answers the message box that has the focus with its first button.</summary>
        public static void PressEnter()
        {
            Thread.Sleep(1000);
            Xdotool("key Return");
        }

        public static string Xdotool(string args)
        {
            var output = new StringBuilder();
            // DISPLAY is set so xdotool acts on Xvfb; the pause after it gives the form time to
            // react.
            Run("xdotool", args, output, new[] { "DISPLAY=:99" });
            Thread.Sleep(300);
            return output.ToString();
        }

        public static int Run(string file, string args, StringBuilder output, string[] environment)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
            foreach (string pair in environment ?? new string[0])
            {
                // Only the text between the first and second '=' is kept as the value.
                info.EnvironmentVariables[pair.Split('=')[0]] = pair.Split('=')[1];
            }
            using (Process run = Process.Start(info))
            {
                // Standard output is read to its end before WaitForExit, so a full pipe cannot
                // leave both processes waiting.
                string text = run.StandardOutput.ReadToEnd();
                run.WaitForExit();
                output?.Append(text);
                return run.ExitCode;
            }
        }

        public static bool Until(Func<bool> done, int seconds)
        {
            // Each pass sleeps 200 ms, so seconds=60 gives 300 polls, then one last check.
            for (int i = 0; i < seconds * 5; i++)
            {
                if (done())
                {
                    return true;
                }
                Thread.Sleep(200);
            }
            return done();
        }

        public static int Count(string text, string part)
        {
            int count = 0;
            // The search resumes after each match, so matches don't overlap: Count("aaaa", "aa")
            // is 2.
            for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + part.Length))
            {
                count++;
            }
            return count;
        }

        public static string Read(string path)
        {
            // Sharing ReadWrite and Delete lets the log be read while DoPatch still holds it open
            // for writing.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            if (process != null && !process.HasExited)
            {
                // Kill is followed by a wait of up to 5 seconds, so the process is normally gone
                // before the test's folders are reused.
                process.Kill();
                process.WaitForExit(5000);
            }
        }
    }
}
