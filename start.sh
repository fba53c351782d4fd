#!/usr/bin/env bash
# Builds and starts the game the way a user does, with the stand-in game server on 127.0.0.1:5080
# and OpenAL writing its sound to arkanoid-sound.wav (no sound card needed); under Xvfb when
# there is no display.
set -eu
root=$(cd "$(dirname "$0")" && pwd)
cd "$root"
dotnet build src/Arkanoid.csproj -nologo -v q
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q
mkdir -p server-data
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls http://127.0.0.1:5080 --data "$root/server-data" > server-data/server.log 2>&1 &
server=$!
trap 'kill $server' EXIT
cd src/bin/Debug/net48
export MONO_IOMAP=all ALSOFT_CONF="$root/alsoft.conf"
if [ -n "${DISPLAY:-}" ]; then
    mono Arkanoid.exe
else
    xvfb-run -a -s "-screen 0 1024x768x24" mono Arkanoid.exe
fi
