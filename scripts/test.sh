#!/usr/bin/env bash
# The test command: starts the local servers the tests need (PostgreSQL, and MariaDB standing in
# for Oracle), builds the program with the real Oracle client and with the stand-in, runs the
# tests with the stand-in and stops the servers again.
set -euo pipefail
cd "$(dirname "$0")/.."
scripts/postgres.sh start
bash stubs/oracle/server.sh start
trap 'scripts/postgres.sh stop; bash stubs/oracle/server.sh stop' EXIT
dotnet build src
dotnet test tests/VersionConverter.Tests -p:OracleStandIn=true 2>&1 | tee /tmp/versionconverter-test.out
# The plain closing line: "N passed, N failed".
sed -nE 's/.*Failed: +([0-9]+), Passed: +([0-9]+),.*/\2 passed, \1 failed/p' /tmp/versionconverter-test.out
