#!/usr/bin/env bash
# Installs what the build, the programs and the tests need (Debian packages), then starts
# the two MariaDB instances and CUPS with the queue Printer1.
set -e
here=$(cd "$(dirname "$0")/.." && pwd)
pkgs="mono-complete mono-4.0-service mariadb-server mariadb-client xvfb xauth cups cups-client printer-driver-cups-pdf fonts-dejavu-core gcc make"
missing=$(for p in $pkgs; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
  sudo=""; [ "$(id -u)" = 0 ] || sudo=sudo
  $sudo apt-get update -q
  DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -q $missing
fi
command -v dotnet >/dev/null || { echo "the .NET SDK (dotnet) is needed to build" >&2; exit 1; }
bash "$here/scripts/db.sh" start
bash "$here/scripts/printer.sh"
