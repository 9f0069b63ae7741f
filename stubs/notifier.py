#!/usr/bin/env python3
"""Stand-in for the notifier web server at Config.WebRoot, on 127.0.0.1.

Serves the paths under /notifier that Info Center uses:
- POST CheckForMessage.asp: "1" when MESSAGES holds a message for one of the posted ...CID values,
  else "0".
- GET default.htm?<post data>&cachebuster=N: a page with those messages and the buttons that call
  the program's window.external (ScriptingClass).
- POST data/eventTrack.asp (cid, EventCode): appends "cid EventCode" to EVENTS.

Usage: notifier.py PORT MESSAGES EVENTS. MESSAGES has a line per message: the customer id, a tab,
the text; it is read on every request.
"""
import html
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

PAGE = """<html><head><title>Info Center</title></head><body>
{}<button onclick="window.external.LaunchPCMatic()">Start PC Matic</button>
<button onclick="window.external.HideInfoCenterWindow()">Finish</button>
<button onclick="window.external.UninstallPCMatic()">Uninstall PC Matic</button>
</body></html>
"""


def messages(fields):
    """The texts in MESSAGES for the customer ids among the posted ...CID fields."""
    cids = {value for name, values in fields.items() if name.endswith("CID") for value in values}
    with open(MESSAGES, encoding="utf-8") as f:
        rows = [line.rstrip("\n").split("\t", 1) for line in f if "\t" in line]
    return [text for cid, text in rows if cid in cids]


class Handler(BaseHTTPRequestHandler):
    def answer(self, body, content_type="text/plain"):
        data = body.encode()
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlsplit(self.path)
        if url.path != "/notifier/default.htm":
            return self.send_error(404)
        texts = messages(parse_qs(url.query))
        self.answer(PAGE.format("".join("<p>%s</p>\n" % html.escape(t) for t in texts)), "text/html")

    def do_POST(self):
        fields = parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())
        if self.path == "/notifier/CheckForMessage.asp":
            self.answer("1" if messages(fields) else "0")
        elif self.path == "/notifier/data/eventTrack.asp":
            with open(EVENTS, "a", encoding="utf-8") as f:
                f.write("%s %s\n" % (fields.get("cid", [""])[0], fields.get("EventCode", [""])[0]))
            self.answer("1")
        else:
            self.send_error(404)


if __name__ == "__main__":
    PORT, MESSAGES, EVENTS = int(sys.argv[1]), sys.argv[2], sys.argv[3]
    ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
