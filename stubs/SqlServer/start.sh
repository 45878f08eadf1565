#!/usr/bin/env bash
# Starts what stands in for the OBDAVIA SQL Server: MariaDB (Debian's mariadb-server) with the
# schema of OBDAVIALibrary/sql/obdavia.sql loaded into a fresh database, and the TDS stand-in
# (this folder) on 127.0.0.1 that hands each call on to it.
#
#   stubs/SqlServer/start.sh            # port 1433, database OBDAVIA
#   SQLSTANDIN_PORT=14330 OBDAVIA_DB=OBDAVIA_TEST stubs/SqlServer/start.sh
#
# Connection string for the program's config ("OBDAVIA"):
#   Data Source=127.0.0.1,1433;Initial Catalog=OBDAVIA;User ID=obdavia;Password=obdavia
# Needs: mariadb-server, mono-complete, the .NET SDK; run as root (MariaDB's root logs in by socket).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
root="$(cd "$here/../.." && pwd)"
port="${SQLSTANDIN_PORT:-1433}"
db="${OBDAVIA_DB:-OBDAVIA}"
log="${SQLSTANDIN_LOG:-/tmp/sqlserver-standin-$port.log}"

# MariaDB
if ! mysqladmin ping --silent >/dev/null 2>&1; then
    # In a session of its own, so that it outlives the caller's process group
    setsid -w service mariadb start </dev/null >/dev/null 2>&1 || (setsid mysqld_safe </dev/null >/dev/null 2>&1 &)
    for _ in $(seq 1 60); do mysqladmin ping --silent >/dev/null 2>&1 && break; sleep 0.5; done
    mysqladmin ping --silent >/dev/null
fi

# A fresh database with the schema, and the stand-in's login
mysql -uroot <<SQL
DROP DATABASE IF EXISTS \`$db\`;
CREATE DATABASE \`$db\` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS 'obdavia'@'localhost' IDENTIFIED BY 'obdavia';
CREATE USER IF NOT EXISTS 'obdavia'@'127.0.0.1' IDENTIFIED BY 'obdavia';
GRANT ALL ON \`$db\`.* TO 'obdavia'@'localhost';
GRANT ALL ON \`$db\`.* TO 'obdavia'@'127.0.0.1';
-- The procedures' bodies, which tell the stand-in what tables a call reads and writes
GRANT SELECT ON mysql.proc TO 'obdavia'@'localhost';
GRANT SELECT ON mysql.proc TO 'obdavia'@'127.0.0.1';
SQL
mysql -uroot "$db" < "$root/OBDAVIALibrary/sql/obdavia.sql"

# The stand-in: built when missing or older than its sources, started unless already listening
exe="$here/bin/Debug/SqlServerStandIn.exe"
if [ ! -f "$exe" ] || [ -n "$(find "$here" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$exe")" ]; then
    (cd "$here" && dotnet build -nologo -v q >/dev/null)
fi
if ! (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    setsid nohup mono "$exe" --port "$port" --database "$db" ${SQLSTANDIN_VERBOSE:+--verbose} </dev/null >"$log" 2>&1 &
    for _ in $(seq 1 60); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.5; done
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null || { echo "SQL Server stand-in did not start, see $log" >&2; exit 1; }
fi
echo "OBDAVIA database '$db' loaded; SQL Server stand-in on 127.0.0.1:$port (log $log)"
