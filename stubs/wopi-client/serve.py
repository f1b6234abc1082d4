# Stands in for the WOPI client's (the online document editor's) server: serves this folder on
# 127.0.0.1 as `python3 -m http.server` does, and answers the editor form's POST as a GET (plain
# http.server answers POST with 501). Usage: python3 serve.py [port, default 9980]
import functools
import http.server
import os
import sys


class Handler(http.server.SimpleHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        self.do_GET()


port = int(sys.argv[1]) if len(sys.argv) > 1 else 9980
folder = os.path.dirname(os.path.abspath(__file__))
http.server.ThreadingHTTPServer(("127.0.0.1", port), functools.partial(Handler, directory=folder)).serve_forever()
