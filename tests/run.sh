#!/usr/bin/env bash
# Builds every project of the solution, then runs the xunit tests under Mono.
# Ends with the line "N passed, N failed"; exits non-zero when a test fails.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build Ink.sln -nologo -v q -clp:ErrorsOnly || exit 1
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export MONO_IOMAP=all
export MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$(mktemp -d)}"
out=$(xvfb-run -a mono "$runner" tests/bin/Debug/Tests.dll -noshadow 2>&1)
rc=$?
echo "$out"
total=$(echo "$out" | sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2 \3/p' | tail -1)
set -- ${total:-0 1 0}
echo "$(( $1 - $3 )) passed, $(( $3 + $2 )) failed"
[ "$rc" -eq 0 ] && [ "$3" -eq 0 ] && [ "$2" -eq 0 ]
