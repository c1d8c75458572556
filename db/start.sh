#!/bin/bash
# Brings up the project's own MariaDB (the stand-in for SQL Server) and loads db/*.sql.
# Idempotent: a server that already answers only gets the schema (re)loaded.
#   data dir : $SMSCENTER_DB_DIR (default /tmp/smscenter-db)
#   listens  : 127.0.0.1:$SMSCENTER_DB_PORT (default 3307), socket $SMSCENTER_DB_DIR/mysqld.sock
#   login    : smscenter / smscenter, all rights
set -euo pipefail

DIR="${SMSCENTER_DB_DIR:-/tmp/smscenter-db}"
PORT="${SMSCENTER_DB_PORT:-3307}"
SOCK="$DIR/mysqld.sock"
HERE="$(cd "$(dirname "$0")" && pwd)"
DATABASES="smscenter smscenter_addressbook smscenter_mail smscenter_user route master"

client() { mariadb --protocol=socket -S "$SOCK" -u root "$@"; }
answers() { mariadb-admin --protocol=socket -S "$SOCK" -u root ping >/dev/null 2>&1; }

if ! answers; then
    mkdir -p "$DIR"
    if [ ! -d "$DIR/data/mysql" ]; then
        mariadb-install-db --user=root --datadir="$DIR/data" --auth-root-authentication-method=socket \
            --skip-test-db --lower-case-table-names=1 >"$DIR/install.log" 2>&1
    fi
    nohup mariadbd --no-defaults --user=root --datadir="$DIR/data" --socket="$SOCK" \
        --port="$PORT" --bind-address=127.0.0.1 --pid-file="$DIR/mariadbd.pid" \
        --lower-case-table-names=1 --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
        --old-mode=UTF8_IS_UTF8MB3,NO_NULL_COLLATION_IDS \
        --log-error="$DIR/error.log" --skip-log-bin --max-allowed-packet=64M \
        >/dev/null 2>&1 &
    for _ in $(seq 1 60); do
        answers && break
        sleep 0.5
    done
    answers || { echo "MariaDB did not start; see $DIR/error.log" >&2; exit 1; }
fi

# NO_NULL_COLLATION_IDS: MySql.Data 6.9 fails to open a connection when SHOW COLLATION lists collations
# without an id (MariaDB 10.10+); set here too for a server that was started without it.
# No strict mode: like SQL Server, a value that does not fit a column's type is converted ('' -> 0).
sql="SET GLOBAL old_mode = 'UTF8_IS_UTF8MB3,NO_NULL_COLLATION_IDS';
SET GLOBAL sql_mode = 'NO_ENGINE_SUBSTITUTION';
CREATE USER IF NOT EXISTS 'smscenter'@'%' IDENTIFIED BY 'smscenter';
CREATE USER IF NOT EXISTS 'smscenter'@'localhost' IDENTIFIED BY 'smscenter';"
for db in $DATABASES; do
    sql="$sql
CREATE DATABASE IF NOT EXISTS \`$db\` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;"
done
sql="$sql
GRANT ALL PRIVILEGES ON *.* TO 'smscenter'@'%';
GRANT ALL PRIVILEGES ON *.* TO 'smscenter'@'localhost';
FLUSH PRIVILEGES;"
client -e "$sql"

n=0
for f in "$HERE"/*.sql; do
    [ -e "$f" ] || continue
    client --default-character-set=utf8mb4 < "$f" || { echo "loading $f failed" >&2; exit 1; }
    n=$((n + 1))
done

# The seeded reseller 3501 gets the home a new reseller gets (UserProvider copies this template for a new one).
mkdir -p "$HERE/../system/homes/3501"
cp -rn "$HERE/../system/data/hometemplates/reseller.home.template/." "$HERE/../system/homes/3501/"

echo "MariaDB ready on 127.0.0.1:$PORT (data $DIR, $n schema file(s) loaded)"
