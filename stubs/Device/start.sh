#!/bin/bash
# Starts the web-API replacement (stubs/ApiServer) unless one already answers on the app's ApiPath, then the app on the
# phone stand-in; a server started here stops when the phone quits.
# Usage: stubs/Device/start.sh [--data DIR]
set -e
cd "$(dirname "$0")/../.."
dotnet build stubs/ApiServer -v q -nologo
dotnet build stubs/Device -v q -nologo
port=$(sed -n 's|.*"ApiPath": *"http://127.0.0.1:\([0-9]*\)".*|\1|p' 001_ZaldeTra/appsettings.release.json)
if ! (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; then
    log=$(mktemp)
    dotnet stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll > "$log" 2>&1 &
    server=$!
    trap 'kill $server 2>/dev/null; rm -f "$log"' EXIT
    until grep -q "listening" "$log"; do kill -0 $server 2>/dev/null || { cat "$log"; exit 1; }; sleep 0.2; done
fi
dotnet stubs/Device/bin/Debug/net10.0/Device.dll "$@"
