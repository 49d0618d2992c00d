#!/usr/bin/env bash
# Builds every project of the solution and runs all tests under Mono.
# Prints a last line "N passed, N failed"; exits non-zero when the build or a test fails.
set -eo pipefail
cd "$(dirname "$0")"
dotnet build ARPTray.sln -nologo -v quiet
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
set +e
mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow -parallel none | tee /tmp/arptray-tests.log
status=$?
set -e
summary=$(grep -aE "Total: [0-9]+" /tmp/arptray-tests.log | tail -n 1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
echo "$((total - failed)) passed, $((failed + errors)) failed"
exit $status
