#!/bin/bash
# Builds the solution and runs every test under Mono (with Xvfb where there is no display).
# Starts the SQL Server stand-in first. Ends with the line "N passed, N failed".
set -e
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build SapConv.sln -nologo -v q
if [ -f stubs/sqlserver.sh ]; then bash stubs/sqlserver.sh start; fi
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=$(mktemp)
set +e
if [ -n "$DISPLAY" ]; then
	mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow "$@" | tee "$out"
else
	xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow "$@" | tee "$out"
fi
rc=${PIPESTATUS[0]}
set -e
line=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" "$out" | tail -1)
total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
rm -f "$out"
if [ -z "$line" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$errors" -eq 0 ]
