#!/bin/bash
# Installs what the machine lacks (Mono, MariaDB), builds everything and starts the MariaDB server
# behind the SQL Server Compact stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v mariadbd >/dev/null || need+=(mariadb-server)
if [ ${#need[@]} -gt 0 ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -q
  apt-get install -y -q "${need[@]}"
fi
dotnet build Resto.Front.Api.MivoFen.slnx -nologo -v q
bash stubs/SqlServerCompact/start-mariadb.sh
