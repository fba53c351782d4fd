#!/usr/bin/env bash
# Builds the game, its stand-ins and its tests, starts the stand-in game server on 127.0.0.1 and
# runs the tests under Xvfb with Mono.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
cd "$root"
dotnet build tests/Arkanoid.Tests/Arkanoid.Tests.csproj -nologo -v q
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q
serverdata=$(mktemp -d)
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls http://127.0.0.1:5080 --data "$serverdata" > "$serverdata.log" 2>&1 &
server=$!
trap 'kill $server; rm -rf "$serverdata" "$serverdata.log"' EXIT
cd tests/Arkanoid.Tests/bin/Debug/net48
export MONO_IOMAP=all ALSOFT_CONF="$root/alsoft.conf"
status=0
xvfb-run -a -s "-screen 0 1024x768x24" mono xunit.console.exe Arkanoid.Tests.dll -parallel none -noshadow -xml results.xml "$@" || status=$?
python3 - <<'PY'
import xml.etree.ElementTree as E
a = E.parse("results.xml").getroot().find("assembly")
print(f"{a.get('passed')} passed, {a.get('failed')} failed, {a.get('skipped')} skipped")
PY
exit $status
