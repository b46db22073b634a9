#!/usr/bin/env bash
# Builds every project, then runs all tests under Mono in Xvfb; the last line is "N passed, N failed".
set -u
cd "$(dirname "$0")"
dotnet build InsuranceBrowser.sln -nologo -v q -clp:ErrorsOnly && bash stubs/build-native.sh || exit 1

# The platform's Proxifier profiles are fetched from download.example: it is this machine.
grep -q "download.example" /etc/hosts || echo "127.0.0.1 download.example" >> /etc/hosts

# The tests run next to the program (its stand-ins and files), as the program itself does.
program=002_InsuranceBrowser/bin/Debug/net48
tests=tests/InsuranceBrowser.Tests/bin/Debug/net48
cp -ru "$program"/. "$tests"/
find ${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48 -maxdepth 1 -type f -exec cp {} "$tests"/ \;

# The tests keep their files (defaults, caches, records) in a folder of their own.
export XDG_CONFIG_HOME=$(mktemp -d)
export MONO_IOMAP=all MONO_CONFIG=$PWD/$program/winapi.config
# The program's folder comes first on the PATH, as System32 on Windows: its rundll32.exe and explorer.exe stand-ins.
export PATH=$PWD/$program:$PATH
log=$XDG_CONFIG_HOME/xunit.log
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$PWD/$tests/xunit.console.exe" "$PWD/$tests/InsuranceBrowser.Tests.dll" -noshadow 2>&1 | tee "$log"

read total errors failed skipped < <(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$log" | tr -dc '0-9 \n' | tail -1)
if [ -z "${total:-}" ]; then
    echo "0 passed, 1 failed"
    exit 1
fi
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed"
[ "$((errors + failed))" -eq 0 ]
