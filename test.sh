#!/usr/bin/env bash
# Installs what is missing (Mono, Xvfb), builds the solution, and runs the tests
# with the xunit console runner under Mono inside Xvfb. Ends with "N passed, N failed".
set -u
cd "$(dirname "$0")"

need=""
command -v mono >/dev/null || need="$need mono-devel"
command -v xvfb-run >/dev/null || need="$need xvfb"
command -v xauth >/dev/null || need="$need xauth"
command -v xdotool >/dev/null || need="$need xdotool"
if [ -n "$need" ]; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $need || exit 1
fi

dotnet build ASM970.monitor.ImageWindow.sln || exit 1

packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
runner=$(find "$packages/xunit.runner.console" -path '*/tools/net48/xunit.console.exe' | head -n 1)
log=$(mktemp)
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/Debug/net48/ASM970.monitor.ImageWindow.Tests.dll -parallel none | tee "$log"
rc=${PIPESTATUS[0]}

count() { grep -o "$1: [0-9]*" "$log" | tail -n 1 | grep -o '[0-9]*$' || echo 0; }
total=$(count Total); failed=$(( $(count Failed) + $(count Errors) )); skipped=$(count Skipped)
echo "$(( total - failed - skipped )) passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
