#!/usr/bin/env bash
# Starts, when they are not already answering, the stand-ins the program talks to on this machine:
# the Ginfes web service (127.0.0.1:8085).
raiz=$(cd "$(dirname "$0")/.." && pwd)
mkdir -p "$raiz/.run/ginfes"
ouvindo() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }
if ! ouvindo 8085; then
  setsid python3 "$raiz/stubs/ginfes/ginfes_stub.py" --port 8085 --dir "$raiz/.run/ginfes" >"$raiz/.run/ginfes.log" 2>&1 </dev/null &
  for _ in $(seq 50); do ouvindo 8085 && break; sleep 0.2; done
fi
