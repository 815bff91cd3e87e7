#!/usr/bin/env bash
# The one start command (see README): builds if needed, starts the server replacement in the
# background, runs the launcher (the app on the text device) in the foreground with HOME pointed at
# a data folder of its own (.data/home), and stops the server when the launcher quits.
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
cd "$root"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
launcher=stubs/Launcher/bin/Debug/net10.0/Launcher.dll
server=stubs/Server/bin/Debug/net10.0/Server.dll

mkdir -p .data/home .data/server
stamp=.data/build.stamp
if [ ! -f "$launcher" ] || [ ! -f "$stamp" ] || [ -n "$(find 001_LMS 002_LMSDroid stubs -newer "$stamp" -type f -not -path '*/bin/*' -not -path '*/obj/*' -print -quit)" ]; then
  echo "building..." >&2
  dotnet build stubs/Launcher/Launcher.csproj -nologo -v q >&2
  dotnet build stubs/Server/Server.csproj -nologo -v q >&2
  touch "$stamp"
fi
if [ -f "$server" ]; then
  (cd stubs/Server && HOME="$root/.data/server" exec dotnet "bin/Debug/net10.0/Server.dll") >.data/server.log 2>&1 &
  server_pid=$!
  trap 'kill "$server_pid" 2>/dev/null || true; wait "$server_pid" 2>/dev/null || true' EXIT
  for _ in $(seq 150); do
    (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null && break
    kill -0 "$server_pid" 2>/dev/null || { echo "the server did not start: see .data/server.log" >&2; break; }
    sleep 0.2
  done
fi

HOME="$root/.data/home" dotnet "$launcher"
