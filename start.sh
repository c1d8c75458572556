#!/usr/bin/env bash
# Builds, brings up MariaDB (db/start.sh) and the stand-ins (stubs/Services), then runs the program
# on the system folder (default: system/) until Ctrl-C.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build src/SMSCenter.csproj -v q -nologo
dotnet build stubs/Services/Services.csproj -v q -nologo
bash db/start.sh
mono stubs/Services/bin/Debug/net48/SMSCenter.Stubs.exe "${TMPDIR:-/tmp}/smscenter-stubs" & STUBS=$!
trap 'kill $STUBS 2>/dev/null || true' EXIT
mono src/bin/Debug/net48/SMSCenter.exe "${1:-system}"
