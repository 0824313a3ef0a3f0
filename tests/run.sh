#!/usr/bin/env bash
# Builds the simulator, its native libraries, the stand-ins and the tests, then runs the tests
# under Mono and Xvfb. The tests start mosquitto on localhost:1883 if none listens there.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/Voyager -nologo -v q
dotnet build tests/xWaveSimulator.Tests -nologo -v q
# Settings and saved brokers of the test run stay apart from the user's own.
export XDG_CONFIG_HOME="$(mktemp -d)" XDG_DATA_HOME="$(mktemp -d)"
runner="$(find ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48 -name xunit.console.exe)"
log="$(mktemp)"
status=0
xvfb-run -a -s '-screen 0 1280x1024x24' mono "$runner" tests/xWaveSimulator.Tests/bin/Debug/xWaveSimulator.Tests.dll -noshadow "$@" | tee "$log" || status=$?
awk '/Total:/ { gsub(",", ""); print $3 - $5 - $7 - $9 " passed, " $5 + $7 " failed, " $9 " skipped" }' "$log"
exit $status
