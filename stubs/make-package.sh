#!/bin/sh
# Lays out an update-package folder: the built PelsaTro.exe with its configuration file and DLLs,
# the package metadata and the installer stand-in under each installer name the updater searches for.
# Usage: stubs/make-package.sh DIR [VERSION]
set -e
here=$(cd "$(dirname "$0")" && pwd)
out="$here/../002_PelsaTro/bin/Debug/net48"
mkdir -p "$1"
cp "$out/PelsaTro.exe" "$out/PelsaTro.exe.config" "$out/UpdaterCommon.dll" "$out/netstandard.dll" "$1/"
echo "<Package><Version>${2:-2.5.0}</Version></Package>" > "$1/package.xml"
for name in "Lornelio client installer.exe" "LornelioServer server installer.exe" \
    "LornelioPlayer Installer.exe" "Lornelio player installer.exe" "ndp48-x86-x64-allos-enu.exe" \
    "dotnet-hosting-8.0.0-win.exe" "windowsdesktop-runtime-8.0.0-win-x64.exe" \
    "postgresql-16.4-1-windows-x64.exe" "otp_win64_26.2.exe" "rabbitmq-server-3.13.0.exe"; do
  cp "$here/bin/installer.exe" "$1/$name"
done
cp "$here/bin/installer.exe" "$1/grdcontrol.msi"
