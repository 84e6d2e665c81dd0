/*
 * Locates the project sources and hands out fresh temporary folders for tests.
 */
using System;
using System.IO;

namespace DoPatch.Tests
{
    static class TestPaths
    {
        public static string Source
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up from the test output folder, so the tests must run somewhere below the
                // folder holding src/DoPatch.csproj.
                while (!File.Exists(Path.Combine(dir, "src", "DoPatch.csproj")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return Path.Combine(dir, "src");
            }
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dopatch-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
