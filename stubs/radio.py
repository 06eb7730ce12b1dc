# Replaces the radio: a transceiver speaking the text CAT dialect (FA; MD;) on a pseudo-terminal linked at a path.
"""Usage: python3 stubs/radio.py LINK [--freq HZ] [--mode N] [--shim SO]
          python3 stubs/radio.py --shim SO          (only builds the shim)

Opens a pseudo-terminal, links its device at LINK (for example /tmp/ttyRIG0) and answers
FA; with FA<11 digits of Hz>; and MD; with MD<n>; ; FA<11 digits>; and MD<n>; set the VFO.
Before that it builds serialshim.c (next to this file) into SO with gcc: the program runs
with LD_PRELOAD=SO so that Mono's SerialPort may open a pseudo-terminal."""
import argparse, os, pty, select, signal, subprocess, sys, tty

here = os.path.dirname(os.path.abspath(__file__))
parser = argparse.ArgumentParser()
parser.add_argument("link", nargs="?")
parser.add_argument("--freq", type=int, default=14025000)
parser.add_argument("--mode", default="3")
parser.add_argument("--shim", default="/tmp/serialshim.so")
args = parser.parse_args()

# Built beside the target and renamed, so a program that has it loaded never sees half a file.
temp = args.shim + ".%d.tmp" % os.getpid()
subprocess.run(["gcc", "-shared", "-fPIC", "-o", temp, os.path.join(here, "serialshim.c"), "-ldl"], check=True)
os.replace(temp, args.shim)
if not args.link:
    sys.exit(0)

master, slave = pty.openpty()
tty.setraw(slave)
# The link is made under a temporary name and renamed, so a stale link from an earlier run is replaced.
os.symlink(os.ttyname(slave), args.link + ".tmp")
os.replace(args.link + ".tmp", args.link)
signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
print("radio on %s (%s), shim %s" % (args.link, os.ttyname(slave), args.shim), flush=True)

vfo = {"FA": args.freq, "MD": args.mode}
pending = b""
try:
    while True:
        # The slave end stays open here too, so the program closing its port is no hang-up.
        select.select([master], [], [])
        pending += os.read(master, 1024)
        while b";" in pending:
            command, pending = pending.split(b";", 1)
            command = command.decode("ascii", "replace").strip().upper()
            name, value = command[:2], command[2:]
            if name == "FA" and value == "":
                os.write(master, b"FA%011d;" % vfo["FA"])
            elif name == "FA" and value.isdigit():
                vfo["FA"] = int(value)
            elif name == "MD" and value == "":
                os.write(master, ("MD%s;" % vfo["MD"]).encode())
            elif name == "MD" and len(value) == 1:
                vfo["MD"] = value
            elif command:
                os.write(master, b"?;")
finally:
    # A later stand-in may have taken the link over; only this one's own link goes.
    if os.path.islink(args.link) and os.readlink(args.link) == os.ttyname(slave):
        os.unlink(args.link)
