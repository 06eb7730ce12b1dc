# Stand-in for a DX cluster node (telnet): asks for a login call, sends spot lines, turns DX commands into spots.
"""python3 stubs/cluster.py [--port 7300] [--spots FILE] [--interval 5]: prints "PORT <n>" (--port 0 picks one).
Spots go out every --interval seconds: the lines of FILE, or made from CALLS. "DX <kHz> <call> <comment>"
becomes a spot to every client; an empty line (keep-alive) gets a prompt; "bye" ends the session."""
import argparse
import socketserver
import threading
import time

CALLS = [("W1AW", 14025.0, "SS CT"), ("K6XX", 7035.5, "SS 85 SV"), ("VE3XYZ", 21040.0, "SS ONE"),
         ("N5DX", 3550.0, "SS 99 NTX"), ("W7RN", 28045.0, "SS NV"), ("K9CT", 14250.0, "SSB IL")]

clients = set()
lock = threading.Lock()


def spot_line(spotter, khz, call, comment):
    return "DX de %-10s%8.1f  %-12s %-30s %sZ" % (spotter + ":", float(khz), call, comment[:30], time.strftime("%H%M", time.gmtime()))


def broadcast(line):
    with lock:
        for client in list(clients):
            client.send(line + "\r\n")


class Handler(socketserver.StreamRequestHandler):
    def send(self, text):
        try:
            self.wfile.write(text.encode())
            self.wfile.flush()
        except OSError:
            clients.discard(self)

    def handle(self):
        self.send("Welcome to the STUB-CLUSTER DX node\r\nPlease enter your call: ")
        call = self.rfile.readline().decode(errors="replace").strip().upper() or "NOCALL"
        self.send("Hello %s, this is STUB-CLUSTER\r\n%s de STUB-CLUSTER >\r\n" % (call, call))
        with lock:
            clients.add(self)
        try:
            for raw in self.rfile:
                words = raw.decode(errors="replace").split(None, 3)
                if words and words[0].upper() == "BYE":
                    break
                if len(words) >= 3 and words[0].upper() == "DX":
                    try:
                        broadcast(spot_line(call, words[1], words[2].upper(), words[3].strip() if len(words) > 3 else ""))
                    except ValueError:
                        self.send("Error: DX <kHz> <call> <comment>\r\n")
                else:
                    self.send("%s de STUB-CLUSTER %sZ >\r\n" % (call, time.strftime("%H%M", time.gmtime())))
        finally:
            with lock:
                clients.discard(self)


def feed(lines, interval):
    i = 0
    while True:
        time.sleep(interval)
        with lock:
            waiting = bool(clients)
        if waiting and lines:
            line = lines[i % len(lines)]
            broadcast(line if isinstance(line, str) else spot_line("STUB", line[1], line[0], line[2]))
            i += 1


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=7300)
    parser.add_argument("--spots")
    parser.add_argument("--interval", type=float, default=5)
    args = parser.parse_args()
    if args.spots:
        with open(args.spots) as f:
            lines = [l.rstrip("\r\n") for l in f if l.strip()]
    else:
        lines = CALLS
    socketserver.ThreadingTCPServer.daemon_threads = True
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    server = socketserver.ThreadingTCPServer(("127.0.0.1", args.port), Handler)
    print("PORT %d" % server.server_address[1], flush=True)
    threading.Thread(target=feed, args=(lines, args.interval), daemon=True).start()
    server.serve_forever()


if __name__ == "__main__":
    main()
