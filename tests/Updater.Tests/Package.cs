using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Updater.Tests
{
    /// <summary>
    /// An update-package folder laid out by stubs/make-package.sh, and PelsaTro.exe run from it
    /// the way the README's start command runs it.
    /// </summary>
    internal sealed class Package : IDisposable
    {
        public static readonly string Root = FindRoot();
        public static readonly string Stubs = Path.Combine(Root, "stubs");
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "pkg-" + Guid.NewGuid().ToString("N"));

        public Package()
        {
            Shell(Path.Combine(Stubs, "make-package.sh"), Dir);
        }

        public string Log => File.Exists(Path.Combine(Dir, "stub.log")) ? File.ReadAllText(Path.Combine(Dir, "stub.log")) : "";

        public int Run(params string[] args) => Shell("mono", Path.Combine(Dir, "PelsaTro.exe") + " " + string.Join(" ", args));

        private int Shell(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, WorkingDirectory = Path.GetTempPath() };
            info.EnvironmentVariables["PATH"] = Stubs + ":" + Path.Combine(Stubs, "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["STUB_LOG"] = Path.Combine(Dir, "stub.log");
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                dir = dir.Parent;
            return dir.FullName;
        }

        public void Dispose()
        {
            if (Directory.Exists(Dir))
                Directory.Delete(Dir, true);
        }
    }
}
