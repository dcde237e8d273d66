#!/bin/bash
# Builds the program and its tests and runs them under Mono and Xvfb; the last line is "N passed, N failed".
cd "$(dirname "$0")/.." || exit 1
grep -q '^127\.0\.0\.1 login\.gameportal\.example$' /etc/hosts || echo '127.0.0.1 login.gameportal.example' >> /etc/hosts
dotnet build tests/WebGameShellCef1.Tests -v q -nologo || exit 1
if [ -z "$DISPLAY" ]; then
    # One X server for the whole run: a program restarted by a test outlives the process that started it.
    n=90
    while [ -e /tmp/.X$n-lock ]; do n=$((n + 1)); done
    Xvfb :$n -screen 0 1600x1000x24 -nolisten tcp >/dev/null 2>&1 &
    trap "kill $!" EXIT
    export DISPLAY=:$n
    for i in $(seq 100); do xdpyinfo >/dev/null 2>&1 && break; sleep 0.1; done
fi
OUT=tests/WebGameShellCef1.Tests/bin/Debug/net48
MONO_IOMAP=all mono $OUT/xunit.console.exe $OUT/WebGameShellCef1.Tests.dll -noshadow -noappdomain -xml /tmp/test-results.xml "$@"
rc=$?
python3 -c "import xml.etree.ElementTree as E;a=E.parse('/tmp/test-results.xml').getroot();g=lambda k:sum(int(x.get(k)) for x in a.iter('assembly'));print(f'{g(\"passed\")} passed, {g(\"failed\")} failed')" || exit 1
exit $rc
