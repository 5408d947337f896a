#!/usr/bin/env bash
# Installs PostgreSQL when missing, starts it, creates the torriro role and database when missing
# and loads schema.sql. Safe to run again. Runs as root.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v pg_ctlcluster >/dev/null || [ -z "$(ls /usr/lib/postgresql 2>/dev/null)" ]; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
version=$(ls /usr/lib/postgresql | sort -n | tail -n 1)
pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main
# A server that was killed can leave its socket lock behind, naming a PID that still shows as a zombie.
read -r _ _ port status _ <<< "$(pg_lsclusters -h | grep "^$version main ")"
if [ "$status" = down ]; then rm -f "/var/run/postgresql/.s.PGSQL.$port.lock"; fi
pg_ctlcluster "$version" main start 2>/dev/null || pg_ctlcluster "$version" main status >/dev/null

as_postgres() { runuser -u postgres -- "$@"; }
for i in $(seq 30); do as_postgres pg_isready -q && break; sleep 1; done
as_postgres psql -tAc "SELECT 1 FROM pg_roles WHERE rolname = 'torriro'" | grep -q 1 \
    || as_postgres psql -c "CREATE ROLE torriro LOGIN PASSWORD 'torriro'"
as_postgres psql -tAc "SELECT 1 FROM pg_database WHERE datname = 'torriro'" | grep -q 1 \
    || as_postgres createdb -O torriro torriro
PGOPTIONS=--client-min-messages=warning PGPASSWORD=torriro psql -q -h localhost -U torriro -d torriro -v ON_ERROR_STOP=1 -f schema.sql
