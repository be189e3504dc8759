#!/usr/bin/env bash
# Builds every project, starts what the tests talk to (Dovecot for the mail popper, the site with
# iService.asmx under nginx + fastcgi-mono-server4), runs the xunit tests under Mono and closes
# with "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build Enterprise.sln -v q -clp:NoSummary -nologo || exit 1
bash tests/mail-server.sh || exit 1
SKIP_BUILD=0 bash SolriVan.iService.WebApp.Site/hosting/start.sh >/tmp/iservice-site-start.log 2>&1 || { cat /tmp/iservice-site-start.log; exit 1; }
trap 'bash SolriVan.iService.WebApp.Site/hosting/start.sh stop >/dev/null 2>&1' EXIT
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
out=$(mktemp)
xvfb-run -a mono "$runner" tests/Enterprise.Tests/bin/Debug/net48/Enterprise.Tests.dll -noshadow 2>&1 | tee "$out"
line=$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+' "$out" | tail -1)
[ -n "$line" ] || { echo "0 passed, 1 failed"; exit 1; }
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line"); errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line"); skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$line")
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$failed" -eq 0 ]
