/*
 * Static catalog of installer descriptors: each PackageInstaller pairs a display name with a
 * file-name pattern, a wildcard form and the command-line switches that make that installer run
 * without prompts. The entries are static readonly fields, so they are built once, in the order
 * written, when the class is first used, and every caller shares the same instances. Some wildcard
 * forms carry '*' and an extension, while others are a bare name or an exact file name. The
 * PostgreSQL arguments read a configuration setting during that same initialization, so an absent
 * setting leaves the password switch with no value after it.
 */
using System.Configuration;

namespace UpdaterCommon
{
    public static class ApplicationInstallers
    {
        /// <summary>
        /// The only entry with empty install arguments; its pattern and wildcard are the same bare
        /// name.
        /// </summary>
        public static readonly PackageInstaller ClientUpdate = new PackageInstaller
        {
            Name = "Client auto update",
            PatternName = "LornelioClientUpdate",
            WildcardName = "LornelioClientUpdate",
            InstallArguments = string.Empty
        };

        /// <summary>
        /// Standard switches for the desktop runtime bootstrapper: install silently and suppress
        /// any automatic restart.
        /// </summary>
        public static readonly PackageInstaller NetDesktopRuntime = new PackageInstaller
        {
            Name = ".NET Desktop runtime",
            PatternName = "windowsdesktop-runtime",
            WildcardName = "windowsdesktop-runtime-*.exe",
            InstallArguments = "/install /quiet /norestart"
        };
        
        /// <summary>
        /// The hosting bundle uses the short forms /q and /norestart instead of the /install /quiet
        /// pair used above.
        /// </summary>
        public static readonly PackageInstaller AspNetRuntime = new PackageInstaller
        {
            Name = "ASP.NET Runtime",
            PatternName = "dotnet-hosting",
            WildcardName = "dotnet-hosting",
            InstallArguments = "/q /norestart"
        };
        
        /// <summary>
        /// Both msi packages take only /quiet, and each uses its exact file name as both pattern
        /// and wildcard.
        /// </summary>
        public static readonly PackageInstaller GuardantControlCenter = new PackageInstaller
        {
            Name = "Guardant Control Center",
            PatternName = "grdcontrol.msi",
            WildcardName = "grdcontrol.msi",
            InstallArguments = "/quiet"
        };
        
        public static readonly PackageInstaller GuardantDrivers = new PackageInstaller
        {
            Name = "Guardant Drivers",
            PatternName = "GrdDrivers.msi",
            WildcardName = "GrdDrivers.msi",
            InstallArguments = "/quiet"
        };
        
        /// <summary>
        /// The unattended install fixes the superuser account, the data directory and the C locale,
        /// so a later upgrade must expect that data directory. The superuser's password is the
        /// PostgresSuperPassword setting of the updater's configuration file.
        /// </summary>
        public static readonly PackageInstaller Postgres = new PackageInstaller
        {
            Name = "Postgresql",
            PatternName = "postgresql-16",
            WildcardName = "postgresql-16*.exe",
            InstallArguments = "--mode unattended " +
                               "--superaccount postgres " +
                               "--superpassword " + ConfigurationManager.AppSettings["PostgresSuperPassword"] + " " +
                               "--unattendedmodeui none " +
                               "--datadir \"C:\\ProgramData\\postgredb16\" " +
                               "--locale C"
        };
        
        
        /// <summary>
        /// Names major version 12 as the source and 16 as the target; 16 is the same major version
        /// as the postgresql-16 entry above, whose data directory is the one an upgrade must
        /// expect.
        /// </summary>
        public static readonly PackageInstaller PostgresUpgrader = new PackageInstaller
        {
            Name = "PostgreSQL Upgrade",
            PatternName = "postgresql-upgrade",
            WildcardName = "postgresql-upgrade",
            InstallArguments = "-oldVersion 12 -newVersion 16",
        };

        /// <summary>
        /// The Erlang and RabbitMQ installers both take /S for a silent install, and both match by
        /// a prefix wildcard ending in .exe.
        /// </summary>
        public static readonly PackageInstaller Erlang = new PackageInstaller
        {
            Name = "Erlang/OTP",
            PatternName = "otp",
            WildcardName = "otp*.exe",
            InstallArguments = "/S"
        };
        public static readonly PackageInstaller Rabbitmq = new PackageInstaller
        {
            Name = "RabbitMQ",
            PatternName = "rabbitmq-server",
            WildcardName = "rabbitmq-server*.exe",
            InstallArguments = "/S"
        };
    }
}
