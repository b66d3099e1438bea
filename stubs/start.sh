#!/usr/bin/env bash
# Builds TFT and the stand-ins, starts the stand-ins on 127.0.0.1 (port: $PORT, else 8089),
# points the built TFT.exe.config at them and starts TFT.exe under xvfb-run from its output folder.
set -eu
cd "$(dirname "$0")/.."
port=${PORT:-8089}
dotnet build src/TFT.csproj
dotnet build stubs/Stubs.csproj
mono stubs/bin/Debug/net48/Stubs.exe "$port" stubs/releases.txt &
trap 'kill $!' EXIT
cd src/bin/Debug/net48
sed -i -E "s#value=\"https?://[^/\"]*#value=\"http://127.0.0.1:$port#" TFT.exe.config
xvfb-run -a mono TFT.exe
