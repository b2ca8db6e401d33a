#!/usr/bin/env bash
# Starts the program the way a user would here: installs what is missing, starts Firebird with the
# demo database (kept between runs), the stand-ins (scripts/servicos.sh), the demo certificate and a
# demo Configuracao.xml (only when there is none yet), then runs FormMenu under mono (Xvfb without a
# display), with the browser stand-in on PATH and downloads.example reached through its stand-in.
set -e
raiz=$(cd "$(dirname "$0")/.." && pwd)
cd "$raiz"
bash scripts/instalar.sh
bash scripts/certificado.sh
conexao=$(MANTER=1 bash scripts/firebird.sh | tail -n 1)
bash scripts/servicos.sh
app="$raiz/.run/app"
dotnet build -v q -o "$app" 002_ManagerNFSeApresentacao/ManagerNFSe.Apresentacao.csproj
if [ ! -f "$app/Configuracao.xml" ]; then
  dados="$raiz/.run/dados"
  for d in Envio Retorno Erro Tratamento Impressao Backup Temp Pdf; do mkdir -p "$dados/$d"; done
  sed -e "s|@DADOS@|$dados|g" -e "s|@CONEXAO@|$conexao|g" scripts/Configuracao.demo.xml > "$app/Configuracao.xml"
fi
cd "$app"
export MONO_IOMAP=all PATH="$raiz/stubs/navegador:$PATH"
export http_proxy=http://127.0.0.1:8086 no_proxy=127.0.0.1,localhost
if [ -n "$DISPLAY" ]; then exec mono ManagerNFSe.Apresentacao.exe; else exec xvfb-run -a mono ManagerNFSe.Apresentacao.exe; fi
