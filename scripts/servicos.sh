#!/usr/bin/env bash
# Starts, when they are not already answering, the stand-ins the program talks to on this machine:
# the Ginfes web service (127.0.0.1:8085), the mail server (Python's smtpd DebuggingServer on
# 127.0.0.1:2525; it prints each message to $TMPDIR/managernfse-smtp.log, one log for the machine's
# one server, whichever checkout started it) and the update server
# (stubs/atualizacao: downloads.example through the proxy 127.0.0.1:8086, offering two RSYSUPDATE
# zips with the updater stand-in, built into .run/atualizacao); and registers the browser stand-in
# (stubs/navegador, to be put on PATH) as mono's HKCR\htmlfile\shell\open\command.
raiz=$(cd "$(dirname "$0")/.." && pwd)
run="$raiz/.run"
mkdir -p "$run/ginfes"
ouvindo() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }
esperar() { for _ in $(seq 50); do ouvindo $1 && break; sleep 0.2; done; }
if ! ouvindo 8085; then
  setsid python3 "$raiz/stubs/ginfes/ginfes_stub.py" --port 8085 --dir "$run/ginfes" >"$run/ginfes.log" 2>&1 </dev/null &
  esperar 8085
fi
if ! ouvindo 2525; then
  setsid python3 -u -W ignore -m smtpd -n -c DebuggingServer 127.0.0.1:2525 >"${TMPDIR:-/tmp}/managernfse-smtp.log" 2>&1 </dev/null &
  esperar 2525
fi

# Two updates on offer; each zip holds the updater stand-in and versao.txt naming its zip.
site="$run/atualizacao/site/IXVINIAUpdate"
fonte="$raiz/stubs/atualizacao/IXVINIAUpdate.cs"
if [ ! -f "$site/RSYSUPDATE_V1.9.0_2026-06-01.zip" ] || [ "$fonte" -nt "$site/RSYSUPDATE_V1.9.0_2026-06-01.zip" ]; then
  obra="$run/atualizacao/obra"
  rm -rf "$site" "$obra"; mkdir -p "$site" "$obra"
  mcs -nologo -out:"$obra/IXVINIAUpdate.exe" "$fonte"
  for nome in RSYSUPDATE_V1.10.0_2026-12-01.zip RSYSUPDATE_V1.9.0_2026-06-01.zip; do
    echo "$nome" > "$obra/versao.txt"
    python3 -m zipfile -c "$site/$nome" "$obra/IXVINIAUpdate.exe" "$obra/versao.txt"
  done
fi
if ! ouvindo 8086; then
  setsid python3 "$raiz/stubs/atualizacao/servidor_atualizacao.py" --port 8086 --dir "$run/atualizacao/site" >"$run/atualizacao.log" 2>&1 </dev/null &
  esperar 8086
fi

# The browser: ucImpressao starts the name after the command's last backslash, cut at ".exe".
chave="${MONO_REGISTRY_PATH:-/etc/mono/registry}/ClassesRoot/htmlfile/shell/open/command"
mkdir -p "$chave"
printf '<values>\n<value name=""\ntype="string">&quot;C:\\Program Files\\Navegador\\navegador.exe&quot; &quot;%%1&quot;</value>\n</values>\n' > "$chave/values.xml"
