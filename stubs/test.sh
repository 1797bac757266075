#!/bin/sh
# Builds every project and runs all tests under Mono and Xvfb (run as root: the services' setup trusts their CA
# and maps their hosts). Prints xunit's summary and a closing line "N passed, N failed".
set -e
cd "$(dirname "$0")/.."
tests="$PWD/tests/Quabenor.Outlook.AddIn.Tests/bin/Debug/net48"
bin="$tests" . stubs/env.sh
dotnet build Quabenor.Outlook.slnx -v q -nologo
stubs/Services/setup.sh
pkill -f "stubs/Services/bin/.*/Services.dll" || true  # the tests run their own services on 127.0.0.1:443
export XDG_OPEN_LOG=$(mktemp) MONO_PATH="$tests"  # the browser engine, mono-webkit, is loaded by name
set +e
# Mono may keep the runner alive after its summary (the add-in's windows thread): once the summary is out, it ends.
LD_PRELOAD="$shell" xvfb-run -a -s "-screen 0 1280x1024x24" mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
  "$tests/Quabenor.Outlook.AddIn.Tests.dll" -parallel none -noappdomain "$@" > test-output.log 2>&1 &
runner=$!
tail -f test-output.log --pid=$runner &
while kill -0 $runner 2>/dev/null && ! grep -qE "Total: [0-9]+, Errors" test-output.log; do sleep 2; done
for i in 1 2 3 4 5; do kill -0 $runner 2>/dev/null && sleep 2; done
kill -0 $runner 2>/dev/null && pkill -P $runner; pkill -f xunit.console.exe; wait $runner 2>/dev/null
set -e
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" test-output.log | tail -1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/'); failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/'); errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
echo "$((${total:-0} - ${failed:-0} - ${skipped:-0})) passed, $((${failed:-0} + ${errors:-0})) failed"
[ -n "$total" ] && [ "$((${failed:-0} + ${errors:-0}))" = 0 ]
