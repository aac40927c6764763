#!/usr/bin/env bash
# Starts or stops the CydeLio print service ("Service1") under mono-service.
#   service.sh start | stop
set -e
here=$(cd "$(dirname "$0")/.." && pwd)
bin="$here/002_CydeLio/bin/Debug/net48"
lock=${CYDELIO_LOCK:-/var/tmp/cydelio/Service1.lock}
mkdir -p "$(dirname "$lock")"
case "${1:-start}" in
  start)
    bash "$here/scripts/setup.sh"
    dotnet build "$here/002_CydeLio/CydeLio.csproj" -nologo -v q
    bash "$here/scripts/config.sh" "$bin"
    MONO_IOMAP=all mono-service -l:"$lock" -d:"$bin" -n:Service1 "$bin/CydeLio.exe"
    echo "started; log: $bin/service11.log" ;;
  stop)
    [ -f "$lock" ] && kill "$(cat "$lock")" && echo stopped ;;
esac
