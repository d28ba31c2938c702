#!/bin/bash
# Builds, starts the server stand-in (stubs/GameServer) on a free or given port and runs the host
# against it for N frames, then stops the server.
#   usage: ./run.sh [frames=600] [port]
set -euo pipefail
cd "$(dirname "$0")"
frames=${1:-600}
port=${2:-$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1",0)); print(s.getsockname()[1])')}

dotnet build stubs/GameServer/GameServer.csproj -nologo -v q -p:BuildSlot=run
dotnet build host/Host.csproj -nologo -v q -p:BuildSlot=run
bin=.build/run

# The cipher key the Sysb stand-in and the server read: 32 characters, new for every run.
export SYSB_STRING_7145493="$(openssl rand -hex 16)"

# A fresh device for the host: PlayerPrefs and downloads go to a folder of this run.
device=$(mktemp -d)
export UNITY_PERSISTENT_DATA_PATH=$device/persistent UNITY_TEMPORARY_CACHE_PATH=$device/cache

dotnet $bin/GameServer/bin/Debug/net10.0/GameServer.dll "$port" &
server=$!
trap 'kill $server 2>/dev/null || true; rm -rf "$device"' EXIT
for i in $(seq 50); do curl -s -o /dev/null "http://127.0.0.1:$port/builtin.json" && break; sleep 0.2; done

dotnet $bin/Host/bin/Debug/net10.0/Host.dll "http://127.0.0.1:$port/" "$frames"
