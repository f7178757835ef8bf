#!/usr/bin/env bash
# Builds APCommon and runs its tests against a throwaway PostgreSQL cluster on 127.0.0.1.
set -eu
cd "$(dirname "$0")"
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
PORT=${APCOMMON_PGPORT:-55432}
DATA=$(mktemp -d)
as_owner() {
	if [ "$(id -u)" = 0 ]; then su postgres -s /bin/sh -c "$1"; else sh -c "$1"; fi
}
[ "$(id -u)" = 0 ] && chown postgres "$DATA"
as_owner "'$PGBIN/initdb' -D '$DATA' -U postgres -A trust -E UTF8 --locale=C" > /dev/null
as_owner "'$PGBIN/pg_ctl' -D '$DATA' -o '-h 127.0.0.1 -p $PORT -k $DATA' -l '$DATA/log' -w start" > /dev/null
trap "as_owner \"'$PGBIN/pg_ctl' -D '$DATA' -m fast -w stop\" > /dev/null; rm -rf '$DATA'" EXIT
psql -q -h 127.0.0.1 -p "$PORT" -U postgres -c "create database apcommon"
psql -q -h 127.0.0.1 -p "$PORT" -U postgres -d apcommon -v ON_ERROR_STOP=1 -f db/schema.sql
export APCOMMON_DB="Host=127.0.0.1;Port=$PORT;Username=postgres;Database=apcommon"
dotnet test tests/APCommon.Tests
