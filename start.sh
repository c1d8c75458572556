#!/usr/bin/env bash
# Builds, brings up MariaDB (db/start.sh) and the stand-ins (stubs/Services), then runs the program
# on the system folder (default: system/) until Ctrl-C.
set -euo pipefail
cd "$(dirname "$0")"
# The program lower-cases the paths it resolves (Paths): a checkout whose path has capitals is reached through a
# lower-case link of its own, and the program is given its paths through that link.
if [ "$PWD" != "${PWD,,}" ]; then
    link="/tmp/smscenter-checkout-$(printf %s "$PWD" | md5sum | cut -c1-12)"
    ln -sfn "$PWD" "$link" && cd "$link"
fi
export MONO_IOMAP=all
dotnet build src/SMSCenter.csproj -v q -nologo
dotnet build stubs/Services/Services.csproj -v q -nologo
bash db/start.sh
# The program trusts the stand-ins' TLS certificate (stubs/Services/tls) through a Mono user certificate store of its own.
export XDG_CONFIG_HOME="${TMPDIR:-/tmp}/smscenter-tls"
mkdir -p "$XDG_CONFIG_HOME/.mono/new-certs/Trust" && cp stubs/Services/tls/stub.crt "$XDG_CONFIG_HOME/.mono/new-certs/Trust/cd1cb7bc.0"
mono stubs/Services/bin/Debug/net48/SMSCenter.Stubs.exe "${TMPDIR:-/tmp}/smscenter-stubs" & STUBS=$!
trap 'kill $STUBS 2>/dev/null || true' EXIT
system="${1:-system}"; [[ $system = /* ]] || system="$PWD/$system"
mono src/bin/Debug/net48/SMSCenter.exe "$system"
