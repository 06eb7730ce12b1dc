# Stand-in for the web scoreboard (score uploads) and the country file download site: an HTTP server on 127.0.0.1.
"""Usage: python3 stubs/web.py PORT CTYFILE [UPLOADFILE]

POST to any path (the program's default is /upload): one score upload, a form (station, contest, label1..4,
     value1..4, q20, q60, time); kept, added to UPLOADFILE as a JSON line when given; replies 200 "OK".
GET /uploads: every upload kept so far, as a JSON list.
GET /cty.dat (or /<name of CTYFILE>): the country file CTYFILE.
"""
import json
import os
import sys
import threading
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

PORT = int(sys.argv[1])
CTYFILE = sys.argv[2]
UPLOADFILE = sys.argv[3] if len(sys.argv) > 3 else None
uploads = []
lock = threading.Lock()


class Handler(BaseHTTPRequestHandler):
    def reply(self, code, body, kind="text/plain; charset=utf-8"):
        self.send_response(code)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8", "replace")
        upload = {k: v[0] for k, v in urllib.parse.parse_qs(body, keep_blank_values=True).items()}
        upload["path"] = self.path
        with lock:
            uploads.append(upload)
            if UPLOADFILE:
                with open(UPLOADFILE, "a", encoding="utf-8") as f:
                    f.write(json.dumps(upload) + "\n")
        self.reply(200, b"OK")

    def do_GET(self):
        path = urllib.parse.urlparse(self.path).path
        if path == "/uploads":
            with lock:
                self.reply(200, json.dumps(uploads).encode("utf-8"), "application/json")
        elif path in ("/cty.dat", "/" + os.path.basename(CTYFILE)) and os.path.exists(CTYFILE):
            with open(CTYFILE, "rb") as f:
                self.reply(200, f.read(), "application/octet-stream")
        else:
            self.reply(404, b"not found")


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", PORT), Handler)
    server.daemon_threads = True
    print("web stand-in on 127.0.0.1:%d" % PORT, flush=True)
    server.serve_forever()
