#!/usr/bin/env bash
# Starts the site (./start.sh), runs the tests in tests/ against it, stops everything; the last line is
# "N passed, N failed".
set -u
ROOT=$(cd "$(dirname "$0")" && pwd)
cd "$ROOT"
mkdir -p .run
if ! ./start.sh; then
  ./stop.sh
  echo "0 passed, 1 failed"
  exit 1
fi
dotnet test tests -nologo 2>&1 | tee .run/test.log
rc=${PIPESTATUS[0]}
./stop.sh
summary=$(grep -E 'Passed: +[0-9]+' .run/test.log | tail -n 1)
passed=$(grep -oE 'Passed: +[0-9]+' <<<"$summary" | grep -oE '[0-9]+' || echo 0)
failed=$(grep -oE 'Failed: +[0-9]+' <<<"$summary" | grep -oE '[0-9]+' || echo 0)
[ "$rc" -eq 0 ] || [ "$failed" -gt 0 ] || failed=1
echo "${passed:-0} passed, ${failed:-0} failed"
exit "$rc"
