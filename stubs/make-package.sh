#!/bin/sh
# Lays out an update-package folder: the built PelsaTro.exe and its DLLs.
# Usage: stubs/make-package.sh DIR
set -e
here=$(cd "$(dirname "$0")" && pwd)
out="$here/../002_PelsaTro/bin/Debug/net48"
mkdir -p "$1"
cp "$out/PelsaTro.exe" "$out/UpdaterCommon.dll" "$out/netstandard.dll" "$1/"
