#!/usr/bin/env bash
# Firebird 3 for the Ixvinia2003 demo database (run as root).
#   scripts/firebird.sh [DB_PATH]   install if missing, set SYSDBA/masterkey, start the server on
#                                   127.0.0.1:3050 if nothing listens there, (re)create DB_PATH
#                                   (default .run/db/ixvinia.fdb) from
#                                   004_ManagerNFSeRepositorio/sql/{schema,demo}.sql and print
#                                   the connection string.
#   MANTER=1 scripts/firebird.sh    the same, but an existing database is kept as it is.
#   scripts/firebird.sh stop        stop the server this script started (PID in .run/firebird.pid)
set -euo pipefail

ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/.run"
PIDFILE="$RUN/firebird.pid"
SQL="$ROOT/004_ManagerNFSeRepositorio/sql"
FBUSER=(setpriv --reuid=firebird --regid=firebird --init-groups)

listening() { (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; }

if [ "${1:-}" = stop ]; then
  if [ -f "$PIDFILE" ] && kill -0 "$(cat "$PIDFILE")" 2>/dev/null; then
    kill "$(cat "$PIDFILE")"
    for _ in $(seq 50); do kill -0 "$(cat "$PIDFILE")" 2>/dev/null || break; sleep 0.2; done
    echo "firebird stopped"
  else
    echo "no firebird started by this script is running"
  fi
  rm -f "$PIDFILE"
  exit 0
fi

DB="${1:-$RUN/db/ixvinia.fdb}"
mkdir -p "$(dirname "$DB")"
DB="$(cd "$(dirname "$DB")" && pwd)/$(basename "$DB")"

# (a) install
if ! dpkg -s firebird3.0-server >/dev/null 2>&1; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get install -y firebird3.0-server || { apt-get update && apt-get install -y firebird3.0-server; }
fi

# (b) + (c) password (embedded, only while no server holds the security database) and start
if ! listening; then
  printf "create or alter user SYSDBA password 'masterkey' using plugin Srp;\ncommit;\nquit;\n" \
    | "${FBUSER[@]}" isql-fb -q -user SYSDBA /var/lib/firebird/3.0/system/security3.fdb
  mkdir -p "$RUN"
  setsid sh -c 'echo $$ > "$1"; shift; exec "$@"' sh "$PIDFILE" "${FBUSER[@]}" /usr/sbin/firebird \
    >"$RUN/firebird.log" 2>&1 </dev/null &
  for _ in $(seq 100); do listening && break; sleep 0.2; done
  listening || { echo "firebird did not start, see $RUN/firebird.log" >&2; exit 1; }
fi

CONEXAO="User=SYSDBA;Password=masterkey;Database=$DB;DataSource=127.0.0.1;Port=3050;Dialect=3;Charset=WIN1252;Pooling=false;ServerType=0"
if [ "${MANTER:-}" = 1 ] && [ -e "$DB" ]; then echo "$CONEXAO"; exit 0; fi

# (d) (re)create the database
"${FBUSER[@]}" test -w "$(dirname "$DB")" || chown firebird:firebird "$(dirname "$DB")"
ISQL=(isql-fb -q -user SYSDBA -password masterkey)
if [ -e "$DB" ]; then   # cut off any open attachments (e.g. a running program), then drop
  gfix -user SYSDBA -password masterkey -shut single -force 0 "127.0.0.1:$DB" 2>/dev/null || true
  echo "drop database;" | "${ISQL[@]}" "127.0.0.1:$DB" >/dev/null 2>&1 || rm -f "$DB"
fi
echo "create database '127.0.0.1:$DB' default character set WIN1252;" | "${ISQL[@]}"
"${ISQL[@]}" -bail -ch UTF8 -i "$SQL/schema.sql" "127.0.0.1:$DB"
"${ISQL[@]}" -bail -ch UTF8 -i "$SQL/demo.sql" "127.0.0.1:$DB"

echo "$CONEXAO"
