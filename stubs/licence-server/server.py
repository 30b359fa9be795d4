#!/usr/bin/env python3
# Stand-in for the licence server, which cannot be had here. It refuses every key:
#   POST /check    {"key", "appType", "machine"} -> {"success": false, "code": "SMAPLV04_N", "package": "", "emulators": 0}
#   POST /checkout {"key"}                       -> {"success": true}
# Usage: python3 server.py [port]   (binds 127.0.0.1, port 8085 by default)
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

ANSWERS = {
    "/check": {"success": False, "code": "SMAPLV04_N", "package": "", "emulators": 0},
    "/checkout": {"success": True},
}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.path not in ANSWERS:
            self.send_error(404)
            return
        body = json.dumps(ANSWERS[self.path]).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8085
HTTPServer(("127.0.0.1", port), Handler).serve_forever()
