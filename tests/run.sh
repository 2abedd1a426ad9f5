#!/usr/bin/env bash
# Builds every project and runs the xunit tests under mono inside a virtual X display.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel libgdiplus xvfb xauth >/dev/null
fi
dotnet build tests/WelriZa.Tests/WelriZa.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/WelriZa.Tests/bin/Debug
MONO_IOMAP=all xvfb-run -a mono "$runner" WelriZa.Tests.dll -parallel none "$@"
