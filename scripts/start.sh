#!/bin/bash
# The start command: the stand-in front program with the plug-in, on the stand-in fiscal service
# and database. Arguments go to the front (a data file; default stubs/FrontHost/front-data.json).
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh >&2
bash stubs/FiscalService/start-fiscal-service.sh >&2
trap 'kill "$(cat /tmp/fiscal-service-18566.pid)" 2>/dev/null || true' EXIT
sleep 1
MONO_IOMAP=all mono stubs/FrontHost/bin/Debug/net48/FrontHost.exe "$@"
