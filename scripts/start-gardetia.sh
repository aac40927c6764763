#!/usr/bin/env bash
# Starts GARDETIA: databases and printer ready, settings written, the window opens
# (under Xvfb when there is no display).
set -e
here=$(cd "$(dirname "$0")/.." && pwd)
bash "$here/scripts/setup.sh"
dotnet build "$here/002_CydeLio/CydeLio.csproj" -nologo -v q
dotnet build "$here/001_GARDETIA/GARDETIA.csproj" -nologo -v q
bin="$here/001_GARDETIA/bin/Debug/net48"
bash "$here/scripts/config.sh" "$bin"
export PATH="$here/stubs/sc:$PATH"
cd "$bin"
if [ -n "$DISPLAY" ]; then exec mono GARDETIA.exe; else exec xvfb-run -a -s "-screen 0 1366x768x24" mono GARDETIA.exe; fi
