/*
 * Runs the UninstallHelper assembly's entry point in-process against files in a fresh temporary
 * folder, which Dispose deletes. Each test then checks which files remain or are listed for
 * deletion at restart.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Tests
{
    /// <summary>   Tests of the uninstall helper, run through its own entry point.  </summary>
    public class UninstallHelperTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private static void Run(params string[] args)
        {
            // Main takes one string[] parameter, so the array is wrapped as the single element of
            // the invoke argument list.
            Assembly.Load("UninstallHelper").EntryPoint.Invoke(null, new object[] { args });
        }

        private string Make(string name)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, name);
            return path;
        }

        private string[] Files()
        {
            return Directory.GetFiles(_dir).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void DeletesFileAndLeftovers()
        {
            // A new GUID keeps the name unique, so the leftover check in the shared temp folder
            // sees only this run's files.
            string name = "{" + Guid.NewGuid() + "}";
            string file = Make(name + ".dll");
            Make(name + " [a].old");
            Make(name + " [b c].old");
            Make(name + ".txt");
            Make("other [a].old");

            Run(file);

            Assert.Equal(new[] { "other [a].old", name + ".txt" }, Files());
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), name + " [*].old"));
        }

        [Fact]
        public void SchedulesUndeletableFileForRestart()
        {
            string file = Make("locked.dll");
            // chattr +i sets the immutable flag so the delete fails; the finally block clears it
            // again so Dispose can remove the folder.
            Process.Start("chattr", new[] { "+i", file }).WaitForExit();
            try
            {
                Run(file);

                Assert.True(File.Exists(file));
                string pending = Path.Combine(Path.GetTempPath(), "PendingFileRenameOperations");
                Assert.Contains(file, File.ReadAllLines(pending));
            }
            finally
            {
                Process.Start("chattr", new[] { "-i", file }).WaitForExit();
            }
        }

        [Fact]
        public void TouchesNothingWithoutAnExistingFile()
        {
            Make("keep.dll");

            // No argument, an empty one and a missing path each leave the folder untouched.
            Run();
            Run("");
            Run(Path.Combine(_dir, "missing.dll"));

            Assert.Equal(new[] { "keep.dll" }, Files());
        }
    }
}
