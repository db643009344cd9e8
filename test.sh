#!/usr/bin/env bash
# Builds everything and runs the tests under mono inside xvfb; ends with "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
dotnet build DbWebQ.slnx -nologo -v q
make -s -C stubs
export MONO_IOMAP=all LD_LIBRARY_PATH=$PWD/stubs/lib PATH=$PWD/stubs/bin:$PATH
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
# A fresh home gives the tests an empty mono registry (~/.mono/registry).
HOME=$(mktemp -d) timeout 1500 xvfb-run -a mono "$runner" tests/bin/Debug/Tests.dll -noappdomain -parallel none | tee /tmp/dbwebq-tests.log
rc=${PIPESTATUS[0]}
set -e
total=$(grep -o 'Total: [0-9]*' /tmp/dbwebq-tests.log | tail -1 | grep -o '[0-9]*')
failed=$(( $(grep -o 'Failed: [0-9]*' /tmp/dbwebq-tests.log | tail -1 | grep -o '[0-9]*') + $(grep -o 'Errors: [0-9]*' /tmp/dbwebq-tests.log | tail -1 | grep -o '[0-9]*') ))
echo "$(( ${total:-0} - failed )) passed, $failed failed"
[ "$rc" -eq 0 ] && [ "${total:-0}" -gt 0 ]
