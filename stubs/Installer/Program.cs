// Stand-in for the product's installers and for the programs the updater starts afterwards.
// stubs/make-package.sh copies it under the names the updater searches for; it acts by its own
// file name. Every start appends "<name> <args>" to $STUB_LOG; a name containing $STUB_FAIL exits 1.
// - "... server installer.exe": installs the server (Common.dll 2.5, Lornelio.exe, a config, a
//   Start Menu folder) into /DIR, records it in the uninstall entry and its service key, with
//   /AUTORUNSERVER true starts Lornelio.exe;
// - "... client installer.exe": puts LornelioClient.exe into /DIR and records the language;
// - Lornelio.exe, the server: writes the port file beside itself;
// - any other name (runtimes, database, broker, player, client, agent): only records the call.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Win32;

[assembly: AssemblyFileVersion("2.5.0.0")]

internal static class Program
{
    private const string Uninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\Brirarel";

    private static int Main(string[] args)
    {
        var self = Assembly.GetEntryAssembly().Location;
        var name = Path.GetFileName(self);
        var log = Environment.GetEnvironmentVariable("STUB_LOG");
        if (!string.IsNullOrEmpty(log))
            File.AppendAllText(log, name + " " + string.Join(" ", args) + Environment.NewLine);
        var fail = Environment.GetEnvironmentVariable("STUB_FAIL");
        if (!string.IsNullOrEmpty(fail) && name.IndexOf(fail, StringComparison.OrdinalIgnoreCase) >= 0)
            return 1;

        if (name.Contains("server installer"))
            InstallServer(self, args);
        else if (name.Contains("client installer"))
            Install(self, Option(args, "/DIR="), "LornelioClient.exe", "LornelioClient_is1", Option(args, "/LANG="));
        else if (name == "Lornelio.exe")
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(self), "port"), "8080");
        return 0;
    }

    private static void InstallServer(string self, string[] args)
    {
        // Like Inno Setup, without /DIR the previous installation folder is used.
        var dir = Option(args, "/DIR=")
                  ?? Registry.LocalMachine.OpenSubKey(Uninstall + "Server_is1")?.GetValue("InstallLocation") as string
                  ?? Path.Combine(Path.GetTempPath(), "lornelio");
        Install(self, dir, "Lornelio.exe", "Server_is1", Option(args, "/LANG="));
        File.Copy(self, Path.Combine(dir, "Common.dll"), true);

        var version = Directory.GetFiles(Path.GetDirectoryName(self), "*.xml")
            .Select(f => XDocument.Load(f).Root?.Element("Version")?.Value).FirstOrDefault() ?? "1.0";
        File.WriteAllText(Path.Combine(dir, "version.txt"), version);
        using (var brand = Registry.LocalMachine.CreateSubKey(@"Software\Brirarel"))
            brand.SetValue("Version", version);
        using (var service = Registry.LocalMachine.CreateSubKey(@"System\CurrentControlSet\Services\BrirarelServer"))
            service.SetValue("ImagePath", Path.Combine(dir, "Lornelio.exe"));
        var data = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        Directory.CreateDirectory(Path.Combine(data, "BrirarelServerConfigs"));
        File.WriteAllText(Path.Combine(data, "BrirarelServerConfigs", "Server.SrvConf"), version);
        var shortcuts = Path.Combine(data, "Microsoft", "Windows", "Start Menu", "Programs", "Brirarel Server");
        Directory.CreateDirectory(shortcuts);
        File.WriteAllText(Path.Combine(shortcuts, "Lornelio.lnk"), Path.Combine(dir, "Lornelio.exe"));

        if (args.SkipWhile(a => a != "/AUTORUNSERVER").Skip(1).FirstOrDefault() == "true")
            Process.Start(new ProcessStartInfo(Path.Combine(dir, "Lornelio.exe")) { UseShellExecute = true });
    }

    private static void Install(string self, string dir, string program, string appId, string language)
    {
        Directory.CreateDirectory(dir);
        File.Copy(self, Path.Combine(dir, program), true);
        using (var entry = Registry.LocalMachine.CreateSubKey(Uninstall + appId))
        {
            entry.SetValue("InstallLocation", dir);
            if (language != null || entry.GetValue("Inno Setup: Language") == null)
                entry.SetValue("Inno Setup: Language", language ?? "en");
        }
    }

    private static string Option(string[] args, string prefix)
    {
        var arg = args.FirstOrDefault(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        return arg?.Substring(prefix.Length).Trim('"');
    }
}
