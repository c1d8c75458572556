#!/usr/bin/env bash
# Builds the program and its tests, brings up MariaDB (db/start.sh) and the stand-ins, runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
# The program lower-cases the paths it resolves (Paths): a checkout whose path has capitals is reached through a
# lower-case link of its own, and the program is given its paths through that link.
if [ "$PWD" != "${PWD,,}" ]; then
    link="/tmp/smscenter-checkout-$(printf %s "$PWD" | md5sum | cut -c1-12)"
    ln -sfn "$PWD" "$link" && cd "$link"
fi
export MONO_IOMAP=all
dotnet build tests/SMSCenter.Tests/SMSCenter.Tests.csproj -v q -nologo
dotnet build stubs/Services/Services.csproj -v q -nologo
bash db/start.sh
mono stubs/Services/bin/Debug/net48/SMSCenter.Stubs.exe "${TMPDIR:-/tmp}/smscenter-stubs" & STUBS=$!
trap 'kill $STUBS 2>/dev/null || true' EXIT
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
# The program trusts the stand-ins' TLS certificate (stubs/Services/tls) through a Mono user certificate store of its own.
export XDG_CONFIG_HOME="${TMPDIR:-/tmp}/smscenter-tls"
mkdir -p "$XDG_CONFIG_HOME/.mono/new-certs/Trust" && cp stubs/Services/tls/stub.crt "$XDG_CONFIG_HOME/.mono/new-certs/Trust/cd1cb7bc.0"
status=0
mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    "$PWD/tests/SMSCenter.Tests/bin/Debug/net48/SMSCenter.Tests.dll" -parallel none | tee "${TMPDIR:-/tmp}/smscenter-tests.log" || status=$?
# The closing line in the plain form: N passed, N failed.
grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "${TMPDIR:-/tmp}/smscenter-tests.log" | tail -1 |
    awk -F'[:,] *' '{ printf "tests: %d passed, %d failed, %d skipped\n", $2-$4-$6-$8, $4+$6, $8 }'
exit $status
