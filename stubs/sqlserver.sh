#!/usr/bin/env bash
# SQL Server stand-in for tests and local runs: starts and stops a private PostgreSQL cluster and the
# TDS stand-in (stubs/SqlServer) that serves SQL Server clients from it.
#   stubs/sqlserver.sh start   start both when they are not running (builds the stand-in if needed)
#   stubs/sqlserver.sh stop    stop both by their process ids
# Settings: SQLSTANDIN_PORT (TDS port, 14330), SQLSTANDIN_PGPORT (PostgreSQL port, 15432),
# SQLSTANDIN_DATA (cluster data, logs and pid files, $HOME/.sqlstandin). Both listen on 127.0.0.1.
set -euo pipefail
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
export SQLSTANDIN_PORT="${SQLSTANDIN_PORT:-14330}" SQLSTANDIN_PGPORT="${SQLSTANDIN_PGPORT:-15432}"
data="${SQLSTANDIN_DATA:-$HOME/.sqlstandin}"
pgdir="$data/pg"                   # owned by the user the cluster runs as
pgdata="$pgdir/data"
pidfile="$data/standin.pid"
exe="$here/SqlServer/bin/Debug/net48/SqlServerStandIn.exe"

root() { [ "$(id -u)" = 0 ]; }
as_pg() { if root; then runuser -u postgres -- "$@"; else "$@"; fi; }
alive() { [ -f "$1" ] && kill -0 "$(head -1 "$1")" 2>/dev/null; }
listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

start() {
	local bin
	bin="$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -1)"
	[ -n "$bin" ] || { echo "sqlserver.sh: PostgreSQL is not installed (apt-get install -y postgresql)" >&2; exit 1; }
	mkdir -p "$data" "$pgdir"
	if root; then
		# PostgreSQL refuses to run as root: the cluster runs as user postgres, which needs to pass
		# through the folders above it (search permission only).
		local d="$pgdir"
		while [ "$d" != / ]; do
			runuser -u postgres -- test -x "$d" || chmod o+x "$d"
			d="$(dirname "$d")"
		done
		chown postgres: "$pgdir"
	fi
	if [ ! -f "$pgdata/PG_VERSION" ]; then
		as_pg "$bin/initdb" -D "$pgdata" -U postgres -A trust -E UTF8 --locale=C.UTF-8 >"$data/initdb.log"
	fi
	if ! alive "$pgdata/postmaster.pid"; then
		as_pg "$bin/pg_ctl" -D "$pgdata" -l "$pgdir/postgresql.log" -w \
			-o "-p $SQLSTANDIN_PGPORT -k $pgdir -c listen_addresses=127.0.0.1" start >/dev/null
	fi
	if ! alive "$pidfile"; then
		[ -f "$exe" ] || dotnet build "$here/SqlServer/SqlServerStandIn.csproj" -nologo -v q >"$data/build.log"
		nohup mono "$exe" </dev/null >"$data/standin.log" 2>&1 &
		echo $! >"$pidfile"
	fi
	for _ in $(seq 120); do
		listening "$SQLSTANDIN_PORT" && return 0
		alive "$pidfile" || break
		sleep 0.5
	done
	echo "sqlserver.sh: the stand-in does not accept connections on 127.0.0.1:$SQLSTANDIN_PORT" >&2
	tail -20 "$data/standin.log" >&2 || true
	exit 1
}

stop() {
	local pid
	if alive "$pidfile"; then kill "$(cat "$pidfile")"; fi
	rm -f "$pidfile"
	if alive "$pgdata/postmaster.pid"; then
		pid="$(head -1 "$pgdata/postmaster.pid")"
		kill -INT "$pid"
		for _ in $(seq 60); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
	fi
}

case "${1:-}" in
	start) start ;;
	stop) stop ;;
	*) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
