# Stands in for the WOPI client's (the online document editor's) server: serves this folder on
# 127.0.0.1 as `python3 -m http.server` does, with the discovery naming the address it is served on,
# and answers the editor form's POST as a GET (plain http.server answers POST with 501).
# Usage: python3 serve.py [port, default 9980]
import functools
import http.server
import os
import sys


class Handler(http.server.SimpleHTTPRequestHandler):
    def do_GET(self):
        if self.path != "/hosting/discovery":
            return super().do_GET()
        with open(os.path.join(folder, "hosting", "discovery"), "rb") as file:
            body = file.read().replace(b"127.0.0.1:9980", f"127.0.0.1:{port}".encode())
        self.send_response(200)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        self.do_GET()


port = int(sys.argv[1]) if len(sys.argv) > 1 else 9980
folder = os.path.dirname(os.path.abspath(__file__))
http.server.ThreadingHTTPServer(("127.0.0.1", port), functools.partial(Handler, directory=folder)).serve_forever()
