#!/usr/bin/env bash
# Starts the stand-in servers (stubs/Servers: web API on 8080, room server on 5055) unless they already
# answer, then one game client that reads commands from this terminal. Usage: ./run.sh NAME
# NAME.prefs keeps that client's PlayerPrefs; its Debug.Log output goes to NAME.log, the servers' to servers.log.
set -e
cd "$(dirname "$0")"
name=${1:-player}
host=example/bin/Debug/net10.0/Example.dll
servers=stubs/Servers/bin/Debug/net10.0/Servers.dll
if [ ! -f "$host" ] || [ ! -f "$servers" ] || [ -n "$(find src stubs example -name '*.cs' -newer "$host" | head -n 1)" ]; then
    dotnet build example/Example.csproj -nologo -v q >&2
    dotnet build stubs/Servers/Servers.csproj -nologo -v q >&2
fi
answers() { (exec 3<>/dev/tcp/127.0.0.1/8080) 2>/dev/null; }
if ! answers; then
    nohup dotnet "$servers" >> servers.log 2>&1 &
    for _ in $(seq 100); do answers && break; sleep 0.1; done
fi
export http_proxy=http://127.0.0.1:8080 PHOTON_SERVER=127.0.0.1:5055
exec dotnet "$host" "$name.prefs" 2>> "$name.log"
