#!/usr/bin/env bash
# Builds everything (the solution and the native stand-ins) and runs the tests under Mono.
set -eo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Lorvino.sln -c Release -nologo -v q
packages="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')"
mono --debug "${packages}xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/Lorvino.Tests/bin/Release/net48/Lorvino.Tests.dll -nologo -noshadow -xml test-results.xml
