#!/bin/bash
# The test command: installs what is missing, builds, starts MariaDB and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh
export MONO_IOMAP=all
dotnet test Resto.Front.Api.MivoFen.slnx --no-build
