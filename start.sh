#!/usr/bin/env bash
# Starts a program of the workbench with its stand-ins: the companion client (保险应用服务平台), the
# platform server and the insurers' systems, each from stubs/, then the program under Mono.
#   ./start.sh                        the workbench (InsuranceBrowser.exe)
#   ./start.sh '<InsCompInfo>'        one insurer's window (a URL-encoded InsCompInfo JSON)
#   ./start.sh --launcher '<InsCompInfo>'  the same through CppLauncher.exe (IE tabs)
# Without a display it starts Xvfb on :99 (see it with: DISPLAY=:99 import -window root shot.png).
set -u
cd "$(dirname "$0")"
dotnet build InsuranceBrowser.sln -nologo -v q -clp:ErrorsOnly && bash stubs/build-native.sh >/dev/null || exit 1

# The platform's Proxifier profiles are fetched from download.example: it is this machine.
grep -q "download.example" /etc/hosts || echo "127.0.0.1 download.example" >> /etc/hosts

if [ -z "${DISPLAY:-}" ]; then
    Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &
    export DISPLAY=:99
fi
pids=()
for stand in InsuranceClient PlatformServer InsurerServer; do
    mono stubs/$stand/bin/Debug/net48/$stand.exe &
    pids+=($!)
done
trap 'kill "${pids[@]}" 2>/dev/null' EXIT
sleep 3

program=002_InsuranceBrowser/bin/Debug/net48
export MONO_IOMAP=all MONO_CONFIG=$PWD/$program/winapi.config
# The program's folder comes first on the PATH, as System32 on Windows: its rundll32.exe and explorer.exe stand-ins.
export PATH=$PWD/$program:$PATH
if [ "${1:-}" = "--launcher" ]; then
    mono $program/CppLauncher.exe "$2"
else
    mono $program/InsuranceBrowser.exe "$@"
fi
