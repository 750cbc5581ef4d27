#!/usr/bin/env bash
# Builds every part into bin/ (and the example and the tests into their own folders), then runs the
# NUnit 2 tests under Mono inside a private network namespace, so that the Cluster component's
# multicast never leaves this machine. Needs root (or unprivileged user namespaces) for unshare.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build cOne.slnx -nologo -v:q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //; s:/*$::')
runner="$packages/nunit.runners/2.6.4/tools/nunit-console.exe"
rm -f tests/TestResult.xml
status=0
MONO_IOMAP=all unshare -n sh -c 'ip link set lo up && ip link set lo multicast on && ip route add 224.0.0.0/4 dev lo &&
  mono "$0" tests/bin/cOne.Tests.dll -noshadow -nologo -xml=tests/TestResult.xml' "$runner" || status=$?
[ -f tests/TestResult.xml ] || { echo "no test result written"; exit 1; }
results=$(grep -o '<test-results [^>]*' tests/TestResult.xml)
total=$(echo "$results" | sed 's/.* total="\([0-9]*\)".*/\1/')
failed=$(echo "$results" | sed 's/.* errors="\([0-9]*\)" failures="\([0-9]*\)".*/\1 \2/' | awk '{print $1 + $2}')
echo "tests: $((total - failed)) passed, $failed failed"
[ "$total" -gt 0 ] && [ "$failed" -eq 0 ] && [ "$status" -eq 0 ]
