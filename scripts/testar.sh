#!/usr/bin/env bash
# Builds everything and runs all tests on a fresh machine: installs what is missing, starts the
# Firebird database and the stand-ins, then runs the xunit tests under Xvfb.
set -e
raiz=$(cd "$(dirname "$0")/.." && pwd)
cd "$raiz"
bash scripts/instalar.sh
bash scripts/certificado.sh
MANTER=1 bash scripts/firebird.sh >/dev/null
bash scripts/servicos.sh
export PATH="$raiz/stubs/navegador:$PATH"
export MONO_IOMAP=all
xvfb-run -a dotnet test ManagerNFSe.sln
