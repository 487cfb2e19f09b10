#!/bin/sh
# Builds the program, the stand-ins in stubs/ and the tests, then runs the tests under Mono and Xvfb.
set -e
top=$(cd "$(dirname "$0")" && pwd)
cd "$top"
dotnet build VirtualHub_Control_Panel.slnx
mkdir -p stubs/bin tests/bin/Debug/net48/bin
gcc -Wall -O2 -o stubs/bin/VirtualHub.exe stubs/VirtualHub.c
# The program looks for the hub in bin/ under its working folder; the runner's is the tests' own.
cp stubs/bin/VirtualHub.exe tests/bin/Debug/net48/bin/
gcc -Wall -O2 -shared -fPIC -o stubs/bin/libuser32.so stubs/user32.c
mcs -out:stubs/releases/VirtualHub/VirtualHubInstaller.exe stubs/installer.cs
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
# A fresh home and temp folder keep the settings, the registry and the service records apart.
scratch=$(mktemp -d)
# A modal message box would wait for ever: the time limit ends such a run.
HOME=$scratch TMPDIR=$scratch MONO_PATH=$top/stubs/bin LD_LIBRARY_PATH=$top/stubs/bin MONO_IOMAP=all \
    timeout 600 xvfb-run -a mono "$runner" "$top/tests/bin/Debug/net48/Tests.dll"
