#!/bin/sh
# Starts the control panel with the stand-ins from stubs/ (built by ./test.sh), after the release
# server stand-in; the arguments, such as goUI or goConfig, are passed on.
top=$(cd "$(dirname "$0")" && pwd)
python3 -m http.server --bind 127.0.0.1 8470 --directory "$top/stubs/releases" >/dev/null 2>&1 &
trap "kill $!" EXIT
sleep 1
# The program looks for the hub in bin/ under its working folder.
cd "$top/stubs"
export MONO_PATH="$top/stubs/bin" LD_LIBRARY_PATH="$top/stubs/bin" MONO_IOMAP=all
run=mono
[ -n "$DISPLAY" ] || run="xvfb-run -a mono"
$run "$top/src/VirtualHub_Control_Panel/bin/Debug/net48/VirtualHub_Control_Panel.exe" "$@"
