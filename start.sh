#!/usr/bin/env bash
# Builds TorraNor and starts it, under Xvfb when there is no display.
set -e
cd "$(dirname "$0")"
dotnet build src/TorraNor.csproj -nologo -v q -o build
# Under Mono, ConfigManager.CreateDb needs the settings database file to exist already; it is the
# file named 'share\easy.cookie.cleaner\syscfg' in /usr (CommonApplicationData is /usr/share).
db='/usr/share\easy.cookie.cleaner\syscfg'
[ -e "$db" ] || touch "$db"
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a mono build/TorraNor.exe "$@"
fi
exec mono build/TorraNor.exe "$@"
