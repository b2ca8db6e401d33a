#!/usr/bin/env python3
"""Stand-in for the update download server http://downloads.example/ that FormMenu's "Baixar
Atualização" lists and downloads from (folder IXVINIAUpdate, RSYSUPDATE_*.zip files).

It answers as an HTTP proxy on 127.0.0.1 (the program runs with http_proxy pointing here), serving
--dir for the host downloads.example only; any other host gets 502, so nothing leaves this machine.
Folders are listed as Python's http.server lists them (one <a href="..."> per line).

    python3 servidor_atualizacao.py --port 8086 --dir .run/atualizacao/site
"""
import argparse
import functools
import http.server
import urllib.parse

HOST = "downloads.example"


class Atualizacao(http.server.SimpleHTTPRequestHandler):
    def _caminho_local(self):
        partes = urllib.parse.urlsplit(self.path)
        if partes.scheme and partes.hostname != HOST:
            self.send_error(502, "only %s is served here" % HOST)
            return False
        self.path = urllib.parse.urlunsplit(("", "", partes.path or "/", partes.query, ""))
        return True

    def do_GET(self):
        if self._caminho_local():
            super().do_GET()

    def do_HEAD(self):
        if self._caminho_local():
            super().do_HEAD()


def main():
    args = argparse.ArgumentParser()
    args.add_argument("--port", type=int, default=8086)
    args.add_argument("--dir", required=True)
    opcoes = args.parse_args()
    servidor = http.server.ThreadingHTTPServer(("127.0.0.1", opcoes.port), functools.partial(Atualizacao, directory=opcoes.dir))
    print("servidor de atualização em 127.0.0.1:%d, pasta %s" % (opcoes.port, opcoes.dir), flush=True)
    servidor.serve_forever()


if __name__ == "__main__":
    main()
