#!/bin/bash
# Starts the fiscal service stand-in in the background and returns at once (the register's
# autorun setting, VGStartPath, can name this script). Extra arguments go to the service,
# e.g. --not-configured or --offline. Port and key: FISCAL_PORT, FISCAL_KEY (defaults match
# stubs/FrontHost/front-data.json). Its output goes to $FISCAL_LOG, its pid to $FISCAL_PID.
here=$(cd "$(dirname "$0")" && pwd)
port=${FISCAL_PORT:-18566}
log=${FISCAL_LOG:-/tmp/fiscal-service-$port.log}
pidfile=${FISCAL_PID:-/tmp/fiscal-service-$port.pid}
exe=$(ls "$here"/bin/*/net48/FiscalService.exe 2>/dev/null | head -n 1)
[ -n "$exe" ] || { echo "build first: dotnet build" >&2; exit 1; }
setsid nohup mono "$exe" --port "$port" --key "${FISCAL_KEY:-standin-key}" "$@" >"$log" 2>&1 </dev/null &
echo $! >"$pidfile"
echo "fiscal service stand-in starting on 127.0.0.1:$port (pid $(cat "$pidfile"), log $log)"
