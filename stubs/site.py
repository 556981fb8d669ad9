#!/usr/bin/env python3
"""Stand-in for the game's site, for runs and tests on this machine (not the real site).

    python3 stubs/site.py <folder> <port>

Serves <folder> on 127.0.0.1 under /s6/, and /s6/lista.txt, computed from the folder's files
at each request: one line a file, MD5 in hex, size in bytes, path relative to the folder with '/'.
"""
import hashlib
import http.server
import os
import sys
import urllib.parse

PASTA = os.path.abspath(sys.argv[1])


def lista():
    linhas = []
    for raiz, _, arquivos in os.walk(PASTA):
        for nome in sorted(arquivos):
            caminho = os.path.join(raiz, nome)
            with open(caminho, "rb") as f:
                md5 = hashlib.md5(f.read()).hexdigest()
            rel = os.path.relpath(caminho, PASTA).replace(os.sep, "/")
            linhas.append("%s %d %s\n" % (md5, os.path.getsize(caminho), rel))
    return "".join(linhas).encode("utf-8")


class Site(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        caminho = urllib.parse.unquote(urllib.parse.urlparse(self.path).path)
        if caminho == "/s6/lista.txt":
            corpo = lista()
        else:
            arquivo = os.path.abspath(os.path.join(PASTA, caminho[len("/s6/"):]))
            if not caminho.startswith("/s6/") or not arquivo.startswith(PASTA + os.sep) \
                    or not os.path.isfile(arquivo):
                self.send_error(404)
                return
            with open(arquivo, "rb") as f:
                corpo = f.read()
        self.send_response(200)
        self.send_header("Content-Length", str(len(corpo)))
        self.end_headers()
        self.wfile.write(corpo)


http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2])), Site).serve_forever()
