#!/usr/bin/env bash
# Starts the game: builds, starts the platform server stand-in on 127.0.0.1:8787 (the port
# src/Resources/AltitudePlatformConfig.json names), runs the host with this terminal's stdin, and
# stops the server when the host ends.
set -euo pipefail
cd "$(dirname "$0")"
PORT=8787

dotnet build host/Host.csproj -nologo -v q >&2
dotnet build stubs/AltitudeServer -nologo -v q >&2

LOG="${TMPDIR:-/tmp}/lorvinex-server.$$.log"
dotnet run --no-build --project stubs/AltitudeServer -- "$PORT" ${MIN_VERSION:-} >"$LOG" 2>&1 &
SERVER=$!
trap 'kill "$SERVER" 2>/dev/null || true' EXIT

# Waits for the server's own "listening" line (it prints it once its socket is open).
until grep -q "listening" "$LOG" 2>/dev/null; do
	if ! kill -0 "$SERVER" 2>/dev/null; then
		echo "start.sh: the server stand-in did not start:" >&2
		cat "$LOG" >&2
		exit 1
	fi
	sleep 0.1
done

dotnet run --no-build --project host
