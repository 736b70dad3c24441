#!/bin/bash
# Starts the SQL Server stand-in (stubs/SqlServerStandIn) over PostgreSQL: brings up Debian's
# PostgreSQL cluster, makes the role and database that the App.configs name (user obrerix,
# database "My"), loads db/schema.sql, then builds and starts the stand-in on 127.0.0.1:1433 in
# the background and waits until it answers. Run as root; safe to run again.
set -e
cd "$(dirname "$0")/.."
PORT=${STANDIN_PORT:-1433}
CLUSTER=$(pg_lsclusters -h | awk 'NR==1 {print $1" "$2}')
[ -n "$CLUSTER" ] || { pg_createcluster 15 main; CLUSTER="15 main"; }
pg_ctlcluster $CLUSTER start >/dev/null 2>&1 || true
PGPORT=$(pg_lsclusters -h | awk 'NR==1 {print $3}')
answers() { (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null; }
psql_admin() { runuser -u postgres -- psql -p "$PGPORT" -v ON_ERROR_STOP=1 -q "$@"; }
psql_admin -tc "SELECT 1 FROM pg_roles WHERE rolname = 'obrerix'" | grep -q 1 \
    || psql_admin -c "CREATE ROLE obrerix LOGIN PASSWORD 'obrerix'"
psql_admin -tc "SELECT 1 FROM pg_database WHERE datname = 'My'" | grep -q 1 \
    || psql_admin -c 'CREATE DATABASE "My" OWNER obrerix'
PGOPTIONS="-c client_min_messages=warning" PGPASSWORD=obrerix psql -h localhost -p "$PGPORT" -U obrerix -d My -v ON_ERROR_STOP=1 -q -f db/schema.sql
if ! answers; then
    dotnet build stubs/SqlServerStandIn -c Release -v q -nologo
    nohup dotnet stubs/SqlServerStandIn/bin/Release/net10.0/SqlServerStandIn.dll "$PORT" "localhost:$PGPORT" \
        > stubs/SqlServerStandIn/standin.log 2>&1 &
    for i in $(seq 1 60); do
        answers && break
        sleep 0.5
    done
fi
answers || { cat stubs/SqlServerStandIn/standin.log; exit 1; }
echo "SQL Server stand-in answers on 127.0.0.1:$PORT"
