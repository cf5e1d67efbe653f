#!/usr/bin/env bash
# Starts the updater under Mono with the stand-ins: stubs/updates served on 127.0.0.1 as the update
# server, a copy of stubs/device.ini as the plugged-in device, stubs/print as the print command.
# DEVICE_FILE names another device file to copy. Arguments are extra AppConfig.xml elements, for
# example '<PrintApp/>' or '<NewSerialTest/>'. Manufacturing mode reads the machine's own
# versions2new.xml, so a copy of stubs/updates/versions2.xml is put there (other modes fetch over it).
set -e
here=$(cd "$(dirname "$0")" && pwd)
run=$(mktemp -d)
port=${UPDATE_PORT:-8765}
mkdir -p "$run/USBUpdater"
cp "$here/updates/versions2.xml" "$run/USBUpdater/versions2new.xml"
{
  echo "<AppConfig>"
  echo "  <UpdateServer url=\"http://127.0.0.1:$port/\"/>"
  printf '  %s\n' "$@"
  echo "</AppConfig>"
} > "$run/USBUpdater/AppConfig.xml"
cp "${DEVICE_FILE:-$here/device.ini}" "$run/device.ini"
python3 -m http.server "$port" --bind 127.0.0.1 --directory "$here/updates" >/dev/null 2>&1 &
server=$!
trap 'kill $server' EXIT
sleep 1
echo "device file: $run/device.ini, labels: ${PRINT_STANDIN_DIR:=$run/printed}"
export APPDATA="$run" USB_STANDIN_DEVICE="$run/device.ini" PATH="$here:$PATH" MONO_IOMAP=all PRINT_STANDIN_DIR
mono "$here/../src/bin/Debug/net48/IxlaDor.exe"
