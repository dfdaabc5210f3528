/*
 * Test helper that builds one update package per instance in a unique temp folder and runs
 * programs from it under Mono. The constructor first wipes registry keys and data folders left by
 * earlier installs and then calls the packaging script. Run and InstallServer go through Shell,
 * which puts the stubs folder first on PATH, points the stubs at the package's stub.log and passes
 * Fail on. Dispose deletes the folder, while registry state is cleared only by the next
 * constructor.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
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
        /// <summary>
        /// Found once by walking up from the test binaries to the first folder that has a stubs
        /// subfolder.
        /// </summary>
        public static readonly string Root = FindRoot();
        public static readonly string Stubs = Path.Combine(Root, "stubs");
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "pkg-" + Guid.NewGuid().ToString("N"));

        public Package(string version = "2.5.0")
        {
            ForgetInstallations();
            Shell(Path.Combine(Stubs, "make-package.sh"), Dir + " " + version);
        }

        public string Server => Path.Combine(Dir, "server");

        /// <summary>Part of a stand-in's name: that stand-in exits 1.</summary>
        public string Fail = "";

        /// <summary>
        /// Empty until a stub has written its first line.
        /// </summary>
        public string Log => File.Exists(Path.Combine(Dir, "stub.log")) ? File.ReadAllText(Path.Combine(Dir, "stub.log")) : "";

        /// <summary>Waits a little for a line from a program the updater started without waiting.</summary>
        public void AssertLogged(string call)
        {
            // Up to 300 checks 100 ms apart, about 30 seconds in all.
            for (var i = 0; i < 300 && !Log.Contains(call); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Contains(call, Log);
        }

        public int Run(params string[] args) => RunIn(Dir, args);

        /// <summary>Runs the PelsaTro.exe that lies in the folder, a rollback folder for one.</summary>
        public int RunIn(string folder, params string[] args) => Shell("mono", Path.Combine(folder, "PelsaTro.exe") + " " + string.Join(" ", args));

        /// <summary>Installs the server into Server with the package's own server installer.</summary>
        public void InstallServer() => Shell("mono", $"\"{Path.Combine(Dir, "LornelioServer server installer.exe")}\" /verysilent /DIR={Server} /LANG=de /AUTORUNSERVER false");

        private int Shell(string file, string arguments)
        {
            // The working folder is the temp folder, not the package, so the updater must find its
            // files from its own path.
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, WorkingDirectory = Path.GetTempPath() };
            info.EnvironmentVariables["PATH"] = Stubs + ":" + Environment.GetEnvironmentVariable("PATH");
            // Makes Mono match file paths regardless of case and accept backslashes, which
            // Windows-style paths in the updater need.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["STUB_LOG"] = Path.Combine(Dir, "stub.log");
            // Fail is read at every call, so changing it affects only the runs that follow.
            info.EnvironmentVariables["STUB_FAIL"] = Fail;
            using (var process = Process.Start(info))
            {
                // Waits with no time limit and returns the program's exit code.
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>Each test starts on a machine where the stand-ins have installed nothing.</summary>
        private static void ForgetInstallations()
        {
            const string uninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
            // A missing uninstall key gives null, and then nothing is deleted; names are matched
            // by ordinal comparison that ignores case.
            using (var key = Registry.LocalMachine.OpenSubKey(uninstall, true))
                foreach (var name in key?.GetSubKeyNames() ?? new string[0])
                    if (name.StartsWith("Brirarel", StringComparison.OrdinalIgnoreCase))
                        key.DeleteSubKeyTree(name);
            // Passing false means a missing key is not an error.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Brirarel", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"System\CurrentControlSet\Services\BrirarelServer", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Brirarel", false);
            var data = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            foreach (var dir in new[] { Path.Combine(Path.GetTempPath(), "lornelio"), Path.Combine(data, "BrirarelServerConfigs"),
                         Path.Combine(data, "BrirarelConfig"), Path.Combine(data, "Microsoft", "Windows", "Start Menu", "Programs", "Brirarel Server") })
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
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
