#!/bin/sh
# Starts the web-API replacement (stubs/ApiServer) and the app on the phone stand-in; the server stops when the phone quits.
# Usage: stubs/Device/start.sh [--data DIR]
set -e
cd "$(dirname "$0")/../.."
dotnet build stubs/ApiServer -v q -nologo
dotnet build stubs/Device -v q -nologo
log=$(mktemp)
dotnet stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll > "$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; rm -f "$log"' EXIT
until grep -q "listening" "$log"; do kill -0 $server 2>/dev/null || { cat "$log"; exit 1; }; sleep 0.2; done
dotnet stubs/Device/bin/Debug/net10.0/Device.dll "$@"
