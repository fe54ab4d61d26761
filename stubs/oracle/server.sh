#!/usr/bin/env bash
# Stands in for the Oracle server: MariaDB (run in Oracle mode by each client session) on
# 127.0.0.1, a fresh data directory under /tmp on every start, schema.sql beside this script
# loaded into the database SRC. Installs mariadb-server with apt-get when it is missing.
#   stubs/oracle/server.sh start    start the server (stops a running one first)
#   stubs/oracle/server.sh stop     stop the server by its pid
# Settings: ORACLE_PORT (1521), ORACLE_USER (converter), ORACLE_PASSWORD (converter),
# ORACLE_DATA_DIR (/tmp/versionconverter-oracle).
set -euo pipefail
export PATH=$PATH:/usr/sbin
here=$(cd "$(dirname "$0")" && pwd)
port=${ORACLE_PORT:-1521}
user=${ORACLE_USER:-converter}
password=${ORACLE_PASSWORD:-converter}
data=${ORACLE_DATA_DIR:-/tmp/versionconverter-oracle}
pid=$data.pid
socket=$data.sock

stop() {
    [ -f "$pid" ] || return 0
    local id
    id=$(cat "$pid")
    # The server removes its pid file while it shuts down, so the id is read once.
    kill "$id" 2>/dev/null || true
    while kill -0 "$id" 2>/dev/null; do sleep 0.2; done
    rm -f "$pid"
}

case "${1:-}" in
start)
    if ! command -v mariadbd >/dev/null; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
    fi
    stop
    rm -rf "$data"
    mkdir -p "$data"
    # --user=root lets the server run as root; as any other user it is ignored with a warning.
    mariadb-install-db --no-defaults --user=root --datadir="$data" --skip-test-db \
        --auth-root-authentication-method=normal >"$data.log" 2>&1
    setsid mariadbd --no-defaults --user=root --datadir="$data" --pid-file="$pid" --socket="$socket" \
        --bind-address=127.0.0.1 --port="$port" --skip-name-resolve --lower-case-table-names=1 \
        --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci >>"$data.log" 2>&1 < /dev/null &
    for i in $(seq 100); do
        mariadb-admin --no-defaults --socket="$socket" -uroot ping >/dev/null 2>&1 && break
        [ "$i" -lt 100 ] || { cat "$data.log" >&2; exit 1; }
        sleep 0.2
    done
    mariadb --no-defaults --socket="$socket" -uroot <<SQL
CREATE DATABASE SRC;
CREATE USER '$user'@'%' IDENTIFIED BY '$password';
GRANT ALL ON SRC.* TO '$user'@'%';
SQL
    mariadb --no-defaults --socket="$socket" -uroot --init-command="SET sql_mode='ORACLE'" SRC < "$here/schema.sql"
    ;;
stop)
    stop
    ;;
*)
    echo "usage: $0 start|stop" >&2
    exit 2
    ;;
esac
