#!/usr/bin/env bash
# Builds everything, then runs the stand-in update portal (publishing stubs/portal/published and the
# stand-in Main.exe) and the launcher under Mono, with a display from Xvfb where there is none.
set -euo pipefail
[ -n "${DISPLAY:-}" ] || exec xvfb-run -a "$0" "$@"
cd "$(dirname "$0")"
dotnet build IxneMex.slnx -nologo -v q
install=src/bin/Debug/net48
cp stubs/game/bin/Debug/net48/Main.exe stubs/portal/published/
cp stubs/portal/IxneMexLauncher.exe.config "$install/"
mono stubs/portal/bin/Debug/net48/IxneMexPortal.exe stubs/portal/published 8787 &
portal=$!
trap 'kill $portal' EXIT
sleep 2
mono "$install/IxneMexLauncher.exe"
# A self-update closes the launcher and IxneMexUpdater.exe starts it again: the portal stays up until both are gone.
while pgrep -f "IxneMex(Launcher|Updater)\.exe" > /dev/null; do sleep 1; done
