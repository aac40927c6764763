#!/usr/bin/env bash
# Starts or stops the CydeLio print service ("Service1") under mono-service, through the
# `sc` stand-in (stubs/sc) as GARDETIA's Settings page does.
#   service.sh start | stop
set -e
here=$(cd "$(dirname "$0")/.." && pwd)
bin="$here/002_CydeLio/bin/Debug/net48"
sc="$here/stubs/sc/sc"
case "${1:-start}" in
  start)
    bash "$here/scripts/setup.sh"
    dotnet build "$here/002_CydeLio/CydeLio.csproj" -nologo -v q
    bash "$here/scripts/config.sh" "$bin"
    "$sc" query Service1 >/dev/null || "$sc" create Service1 binPath= "$bin/CydeLio.exe"
    "$sc" start Service1
    echo "log: $bin/service11.log" ;;
  stop)
    "$sc" stop Service1 ;;
esac
