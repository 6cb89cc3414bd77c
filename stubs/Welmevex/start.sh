#!/bin/bash
# Stand-in start script for the Welmevex licence/update SOAP service: runs welmevex.py in the background
# on http://localhost:8089/Welmevex.asmx (port from WELMEVEX_PORT) and waits until the port answers.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
port="${WELMEVEX_PORT:-8089}"
log="${WELMEVEX_LOG:-/tmp/welmevex.log}"
answers() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }
if answers; then
    echo "Welmevex stand-in already answers on port $port"; exit 0
fi
WELMEVEX_PORT="$port" nohup /usr/bin/python3 "$here/welmevex.py" >>"$log" 2>&1 &
echo $! > /tmp/welmevex.pid
for i in $(seq 50); do
    if answers; then
        echo "Welmevex stand-in on http://localhost:$port/Welmevex.asmx (pid $(cat /tmp/welmevex.pid))"; exit 0
    fi
    sleep 0.2
done
echo "Welmevex stand-in did not start; see $log" >&2; exit 1
