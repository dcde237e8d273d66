#!/bin/bash
# Start command: maps the game portal host to the portal stand-in (stubs/portal/portal.py) and runs the program under Mono.
cd "$(dirname "$0")/.." || exit 1
grep -q '^127\.0\.0\.1 login\.gameportal\.example$' /etc/hosts || echo '127.0.0.1 login.gameportal.example' >> /etc/hosts
if ! (exec 3<>/dev/tcp/127.0.0.1/80) 2>/dev/null; then
    set -m
    python3 stubs/portal/portal.py &
    PORTAL=$!
    set +m
    trap 'kill -- -$PORTAL' EXIT
    sleep 1
fi
EXE=src/bin/Debug/net48/WebGameShellCef1.exe
[ -f "$EXE" ] || dotnet build src/WebGameShellCef1.csproj || exit 1
if [ -z "$DISPLAY" ]; then XVFB="xvfb-run -a"; fi
MONO_IOMAP=all $XVFB mono "$EXE" "$@"
