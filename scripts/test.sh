#!/usr/bin/env bash
# Builds both programs and passes all tests on a clean checkout: installs what is missing,
# starts MariaDB (both instances) and CUPS, loads the schema, runs the tests under Xvfb.
set -e
here=$(cd "$(dirname "$0")/.." && pwd)
bash "$here/scripts/setup.sh"
export PATH="$here/stubs/sc:$PATH"
for t in CydeLio GARDETIA; do
  dotnet build "$here/tests/$t.Tests/$t.Tests.csproj" -nologo -v q
done
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
for t in CydeLio GARDETIA; do
  xvfb-run -a mono "$runner" "$here/tests/$t.Tests/bin/Debug/net48/$t.Tests.dll" -noshadow -parallel none
done
