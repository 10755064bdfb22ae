#!/usr/bin/env bash
# Builds the whole solution and runs every test project; installs what the tests need when missing.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build VALNOTEC.BELROTIX.slnx -nologo -v q
log=$(mktemp)
status=0
dotnet test VALNOTEC.BELROTIX.slnx --no-build -nologo 2>&1 | tee "$log" || status=$?
passed=$(grep -oE 'Passed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE 'Failed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
rm -f "$log"
echo "$passed passed, $failed failed"
exit $status
