#!/usr/bin/env bash
# Starts and stops the EvroNo server the way a Windows service runs, with Debian's mono-service
# as the service control manager.
#   ./run-server.sh start [PORT]   prepares the database when there is none, sets ServicePort
#                                  when PORT is given, starts the server and waits until it is up
#   ./run-server.sh stop           SIGTERM to the pid in the lock file, which runs OnStop
set -euo pipefail

root="$(cd "$(dirname "$0")" && pwd)"
bin="${EVRONO_BIN:-$root/EvroNo.Server/bin/Debug/net48}"
# Helper.GetProductFolder(): CommonApplicationData\Vallerio\EvroNo, which Mono puts in /usr/share.
product="/usr/share/Vallerio/EvroNo"
lock="${EVRONO_LOCK:-/tmp/evrono-server.lock}"
log="$product/EvroNo.log"
config="$bin/EvroNo.Server.exe.config"
export MONO_IOMAP=all

case "${1:-}" in
start)
    if [ -n "${2:-}" ]; then
        sed -i "s|key=\"ServicePort\" value=\"[^\"]*\"|key=\"ServicePort\" value=\"$2\"|" "$config"
    fi

    # Install the database scripts, then make the database the way the maintenance utility does:
    # execute the update script, then record update 14 in DatabaseUpdate.
    database="$(sed -n 's|.*key="Database" value="\([^"]*\)".*|\1|p' "$config")"
    file="$(sed -n "s#.*name=\"$database\" connectionString=\"Data Source=|DataDirectory|.\([^\";]*\).*#\1#p" "$config")"
    mkdir -p "$product/Database"
    cp -r "$bin/Database/scripts" "$product/Database/"
    if [ ! -f "$product/Database/$file" ]; then
        sqlite3 "$product/Database/$file" < "$product/Database/scripts/$database/UpdateDatabase000014.sql"
        # The script's sample document, as a blank placeholder where the Samples cabinet keeps it.
        mkdir -p "$product/cabinets/Samples/documents"
        : > "$product/cabinets/Samples/documents/Welcome.txt"
        sqlite3 "$product/Database/$file" "INSERT INTO DatabaseUpdate VALUES ('$(cat /proc/sys/kernel/random/uuid)', '$(date '+%Y-%m-%d %H:%M:%S').0000000', 14, '00000000-0000-0000-0000-000000000000', 1, 'Success');"
    fi

    lines=$( [ -f "$log" ] && wc -l < "$log" || echo 0)
    mono-service -l:"$lock" -d:"$bin" EvroNo.Server.exe
    for _ in $(seq 1 60); do
        if tail -n +"$((lines + 1))" "$log" 2>/dev/null | grep -q "Server has been started\|Server Exception"; then
            break
        fi
        sleep 1
    done
    tail -n +"$((lines + 1))" "$log" 2>/dev/null | grep "Server has been started\|Server Exception" || { echo "The server did not start in time; see $log" >&2; exit 1; }
    if ! tail -n +"$((lines + 1))" "$log" | grep -q "Server has been started"; then
        # After a start exception the service stops itself (OnStop), but mono-service, unlike the
        # Windows service control manager, keeps running: end it, which removes the lock file.
        for _ in $(seq 1 30); do
            tail -n +"$((lines + 1))" "$log" | grep -q "Server has been stopped" && break
            sleep 1
        done
        "$0" stop > /dev/null
        exit 1
    fi
    ;;
stop)
    kill "$(cat "$lock")"
    while [ -f "$lock" ] && kill -0 "$(cat "$lock")" 2>/dev/null; do sleep 1; done
    echo "EvroNo Server has been stopped."
    ;;
*)
    echo "Usage: $0 start [PORT] | stop" >&2
    exit 2
    ;;
esac
