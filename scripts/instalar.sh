#!/usr/bin/env bash
# Installs the Debian packages the build, the tests and the program need, when missing (openbox:
# a window manager, for minimising the window).
set -e
pacotes="mono-devel xvfb xauth imagemagick firebird3.0-server openssl openbox"
faltam=""
for p in $pacotes; do dpkg -s "$p" >/dev/null 2>&1 || faltam="$faltam $p"; done
if [ -n "$faltam" ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q $faltam
fi
