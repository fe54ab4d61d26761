#!/usr/bin/env bash
# Local PostgreSQL 15 for the import and the tests: 127.0.0.1, password authentication, data
# under /tmp. Runs as root (initdb and pg_ctl as the postgres user) or as postgres itself.
#   scripts/postgres.sh start            start the server (initdb on first use)
#   scripts/postgres.sh createdb NAME    create the target database NAME from db/postgres.sql
#   scripts/postgres.sh stop             stop the server
# Settings: PGPORT (5432), PGPASSWORD (postgres, the password of the user postgres), PGDATA_DIR.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
data=${PGDATA_DIR:-/tmp/versionconverter-pg}
export PGPORT=${PGPORT:-5432} PGPASSWORD=${PGPASSWORD:-postgres} PGHOST=127.0.0.1 PGUSER=postgres PGOPTIONS=--client-min-messages=warning

as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

case "${1:-}" in
start)
    if [ ! -f "$data/PG_VERSION" ]; then
        mkdir -p "$data"
        [ "$(id -u)" = 0 ] && chown postgres "$data"
        echo "$PGPASSWORD" > "$data.pw"; chmod 644 "$data.pw"
        as_postgres "$bin/initdb" -D "$data" -U postgres --auth=scram-sha-256 --pwfile="$data.pw" -E UTF8 --locale=C.UTF-8 >/dev/null
        rm -f "$data.pw"
    fi
    as_postgres "$bin/pg_ctl" -D "$data" status >/dev/null && exit 0
    as_postgres "$bin/pg_ctl" -D "$data" -l "$data/server.log" -w \
        -o "-c listen_addresses=127.0.0.1 -p $PGPORT -k /tmp" start >/dev/null
    ;;
createdb)
    psql -q -d postgres -c "DROP DATABASE IF EXISTS \"$2\"" -c "CREATE DATABASE \"$2\""
    psql -q -v ON_ERROR_STOP=1 -d "$2" -f "$root/db/postgres.sql" >/dev/null
    ;;
stop)
    as_postgres "$bin/pg_ctl" -D "$data" -m fast -w stop >/dev/null || true
    ;;
*)
    echo "usage: $0 start|createdb NAME|stop" >&2; exit 2
    ;;
esac
