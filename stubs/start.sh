#!/usr/bin/env bash
# Starts the program here against the stand-ins in stubs/ (see README.md): the host database
# stand-in on a copy of stubs/HostDatabase/sample-database.json, and the online service, shop
# portal, S3 and phone stand-ins from stubs/Services on 127.0.0.1. The program's HOME is
# SYNC_HOME (default /tmp/sync-home), so the real one is left alone.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
home=${SYNC_HOME:-/tmp/sync-home}
settings="$home/iSlips Sync/Settings"

dotnet build "$root/src/lorneDex.csproj" -v q -nologo
dotnet build "$root/stubs/Services/Services.csproj" -v q -nologo

mkdir -p "$settings"
[ -f "$home/host-database.json" ] || cp "$root/stubs/HostDatabase/sample-database.json" "$home/host-database.json"
[ -f "$settings/settings.xml" ] || sed "s|SYNC_HOME|$home|g" "$root/stubs/settings.xml" > "$settings/settings.xml"
[ -f "$settings/devices.xml" ] || cp "$root/stubs/devices.xml" "$settings/devices.xml"

export MONO_IOMAP=all
export ONLINE_SERVICE_URL=http://127.0.0.1:5101/ SHOP_PORTAL_URL=http://127.0.0.1:5102/ AWS_ENDPOINT_URL_S3=http://127.0.0.1:5103
sleep infinity | mono "$root/stubs/Services/bin/Debug/net48/Services.exe" "$root/stubs/Services/online-seed.json" "$home/s3" "$root/stubs/Devices/phone-slips.json" &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
sleep 2

display=""
[ -n "${DISPLAY:-}" ] || display="xvfb-run -a"
HOME="$home" $display mono "$root/src/bin/Debug/net48/lorneDex.exe"
