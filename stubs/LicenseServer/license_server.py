#!/usr/bin/env python3
"""Stand-in for the vendor's licence server, which can't be had here: it answers every request
with a refusal (HTTP 401 and {"data": null, "message": ..., "processCode": "Refused"}), so no
licence is ever given out. Usage: license_server.py PORT (listens on 127.0.0.1)."""
import json, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Refuse(BaseHTTPRequestHandler):
    def refuse(self):
        length = int(self.headers.get("Content-Length") or 0)
        self.rfile.read(length)
        body = json.dumps({"data": None, "message": "The licence server refused the request: no licence is available for this customer.", "processCode": "Refused"}).encode()
        self.send_response(401)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    do_GET = do_POST = refuse

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Refuse).serve_forever()
