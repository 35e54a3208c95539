#!/usr/bin/env bash
# Builds and starts the server stand-in and the example (the host's part) together.
# Arguments go to the example as key=value settings.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build -v q -nologo -clp:ErrorsOnly stubs/ProWatchServer/ProWatchServer.csproj
dotnet build -v q -nologo -clp:ErrorsOnly example/QualaRix.Example.csproj
dotnet stubs/ProWatchServer/bin/Debug/net10.0/ProWatchServer.dll &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/localhost/8734) 2>/dev/null; do kill -0 $server; sleep 0.5; done
mono example/bin/Debug/net48/QualaRix.Example.exe "$@"
