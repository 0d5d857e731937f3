using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

// The library keeps process-wide state (the recording cache, the selected units, the resource
// handler), as the one program that hosts it does: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Recording.Tests
{
    /// <summary>
    /// Builds small input files by hand, as the readers expect them (see the formats of each reader).
    /// </summary>
    internal static partial class TestFiles
    {
        /// <summary>The folders NewFolder made for the running test, deleted after it (TempFolderTests).</summary>
        public static readonly List<string> Folders = new List<string>();

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rec_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Folders.Add(dir);
            return dir;
        }

        public static string Write(string dir, string fileName, string text)
        {
            string path = Path.Combine(dir, fileName);
            File.WriteAllText(path, text, Encoding.ASCII);
            return path;
        }

        public static void Near(double[] expected, double[] actual, double tolerance = 1e-9)
        {
            Xunit.Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Xunit.Assert.True(Math.Abs(expected[i] - actual[i]) <= tolerance, "at " + i + ": expected " + expected[i] + ", got " + actual[i]);
        }

        /// <summary>Whether a file descriptor of this process points at path (Linux /proc).</summary>
        public static bool IsOpen(string path)
        {
            string full = Path.GetFullPath(path);
            return new DirectoryInfo("/proc/self/fd").GetFileSystemInfos().Any(f =>
            {
                try { return f.LinkTarget == full; }
                catch (IOException) { return false; }
            });
        }
    }

    /// <summary>xunit disposes each test's class instance after the test: its folders go.</summary>
    public abstract class TempFolderTests : IDisposable
    {
        public void Dispose()
        {
            foreach (string dir in TestFiles.Folders)
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            TestFiles.Folders.Clear();
        }
    }
}
