# A stand-in for SQL Server for runs and tests: starts PostgreSQL and the TDS listener on 127.0.0.1:1433.
#
# Login for runs (a PostgreSQL role and database that this script makes):
#   user iris, password iris, database Security
#   Server=127.0.0.1;Database=Security;User Id=iris;Password=iris;
#
# Usage (as root): bash stubs/SqlServer/start.sh [--load FILE.sql]
#   Starts Debian's PostgreSQL cluster if it is not running, makes the role and the database, builds the
#   listener if its sources changed, starts it in the background (log: /tmp/sqlserver-standin.log) and waits
#   until port 1433 answers. Starting it again while it runs does nothing more.
#   --load FILE.sql: then runs that T-SQL file (batches between lines GO, e.g. tests/Data/database.sql)
#   through the stand-in's rewriting into the database Security as iris.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
log=/tmp/sqlserver-standin.log
load=""
if [ "${1:-}" = "--load" ]; then load="$(realpath "$2")"; fi

# PostgreSQL: the newest installed version's cluster "main"
ver="$(ls /usr/lib/postgresql | sort -V | tail -1)"
if ! pg_lsclusters -h | awk -v v="$ver" '$1 == v && $2 == "main"' | grep -q .; then
    pg_createcluster "$ver" main
fi
if ! pg_lsclusters -h | awk -v v="$ver" '$1 == v && $2 == "main" && $4 == "online"' | grep -q .; then
    pg_ctlcluster "$ver" main start || service postgresql start
fi
for _ in $(seq 1 60); do pg_isready -q -h 127.0.0.1 -p 5432 && break; sleep 0.5; done
pg_isready -q -h 127.0.0.1 -p 5432 || { echo "PostgreSQL did not start" >&2; exit 1; }

as_postgres() { (cd / && runuser -u postgres -- psql -X -q -v ON_ERROR_STOP=1 "$@"); }
as_postgres -d postgres -c "DO \$\$ BEGIN
    IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'iris') THEN CREATE ROLE iris LOGIN PASSWORD 'iris'; END IF;
END \$\$; ALTER ROLE iris LOGIN PASSWORD 'iris';"
if [ -z "$(as_postgres -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = 'Security'")" ]; then
    as_postgres -d postgres -c 'CREATE DATABASE "Security" OWNER iris'
fi
# T-SQL's + joins strings (s.NumeroD+s.TipoFac)
as_postgres -d Security -c "DO \$\$ BEGIN
    IF NOT EXISTS (SELECT FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
        CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
    END IF;
END \$\$;"

# The listener: build when a source is newer than the build
dll="$here/bin/Release/net10.0/SqlServerStandIn.dll"
if [ ! -f "$dll" ] || [ -n "$(find "$here" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$dll")" ]; then
    dotnet build "$here/SqlServer.csproj" -c Release -nologo -v q
fi
port_open() { (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; }
if ! port_open; then
    setsid nohup dotnet "$dll" >>"$log" 2>&1 < /dev/null &
    echo $! > /tmp/sqlserver-standin.pid
    for _ in $(seq 1 120); do port_open && break; sleep 0.5; done
    port_open || { echo "the SQL Server stand-in did not start; see $log" >&2; exit 1; }
fi
echo "SQL Server stand-in on 127.0.0.1:1433 (Server=127.0.0.1;Database=Security;User Id=iris;Password=iris;)"

if [ -n "$load" ]; then
    dotnet "$dll" --load "$load" iris iris Security
fi
