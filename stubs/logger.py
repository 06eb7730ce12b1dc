# Stand-in for the other logging program that the API client (N3FJPAPIClient) talks to: a TCP server on 127.0.0.1.
"""Usage: python3 stubs/logger.py PORT [LOGFILE]

One request per line (UTF-8, ended by a line feed), one reply line each:
  ADD fldCall=W1AW<TAB>fldBand=20<TAB>...  -> OK (kept), or DUPE (same call, band, mode, date and time kept already)
  CHECK COUNTRYWORKED Canada               -> YES <count>, or NO  (the field is a contact field without "fld")
  COUNT                                    -> COUNT <contacts kept>
LOGFILE, when given, holds the contacts kept, one JSON object a line: read at start, added to as they come.
"""
import json
import os
import socketserver
import sys
import threading

PORT = int(sys.argv[1])
LOGFILE = sys.argv[2] if len(sys.argv) > 2 else None
KEY = ("fldCall", "fldBand", "fldMode", "fldDateStr", "fldTimeOnStr")
contacts = []
lock = threading.Lock()

if LOGFILE and os.path.exists(LOGFILE):
    with open(LOGFILE, encoding="utf-8") as f:
        contacts = [json.loads(line) for line in f if line.strip()]


def answer(line):
    verb, _, rest = line.partition(" ")
    verb = verb.upper()
    with lock:
        if verb == "ADD":
            contact = dict(p.split("=", 1) for p in rest.split("\t") if "=" in p)
            if any(all(c.get(k) == contact.get(k) for k in KEY) for c in contacts):
                return "DUPE"
            contacts.append(contact)
            if LOGFILE:
                with open(LOGFILE, "a", encoding="utf-8") as f:
                    f.write(json.dumps(contact) + "\n")
            return "OK"
        if verb == "CHECK":
            field, _, value = rest.partition(" ")
            name = "fld" + field.lower()
            n = sum(1 for c in contacts for k, v in c.items() if k.lower() == name and v.strip().lower() == value.strip().lower())
            return "YES %d" % n if n else "NO"
        if verb == "COUNT":
            return "COUNT %d" % len(contacts)
    return "ERROR unknown request " + verb


class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        for raw in self.rfile:
            line = raw.decode("utf-8", "replace").rstrip("\r\n")
            if line:
                self.wfile.write((answer(line) + "\n").encode("utf-8"))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    with Server(("127.0.0.1", PORT), Handler) as server:
        print("other logging program stand-in on 127.0.0.1:%d" % PORT, flush=True)
        server.serve_forever()
