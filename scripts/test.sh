#!/usr/bin/env bash
# The test command: starts the local servers the tests need, builds the program, runs the tests
# and stops the servers again.
set -euo pipefail
cd "$(dirname "$0")/.."
scripts/postgres.sh start
trap 'scripts/postgres.sh stop' EXIT
dotnet build src
dotnet test tests/VersionConverter.Tests 2>&1 | tee /tmp/versionconverter-test.out
# The plain closing line: "N passed, N failed".
sed -nE 's/.*Failed: +([0-9]+), Passed: +([0-9]+),.*/\2 passed, \1 failed/p' /tmp/versionconverter-test.out
