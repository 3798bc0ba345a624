#!/usr/bin/env bash
# Builds everything and runs the tests, with what the panel's tests need around them: a display
# (Xvfb, when none is set), the stand-in sites of stubs/PririrexSites, and stubs/bin first on PATH.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build RidRBots.sln
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 & pids+=($!)
  export DISPLAY=:99
fi
(cd stubs/PririrexSites/bin/Debug/net10.0 && exec dotnet PririrexSites.dll) & pids+=($!)
for i in $(seq 60); do
  curl -sk -o /dev/null --resolve rate.bot.com.tw:443:127.0.0.1 https://rate.bot.com.tw/xrt && break
  sleep 1
done
export PATH="$PWD/stubs/bin:$PATH"
dotnet test RidRBots.sln --no-build
