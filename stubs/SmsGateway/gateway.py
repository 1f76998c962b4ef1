#!/usr/bin/env python3
"""SMS gateway stand-in: the real SMS gateway cannot be had here.

A plain HTTP server on 127.0.0.1 (port given, 8091 by default). GET /send?...&to=<number>&text=<message>
records the message (to, text) as one JSON line in the file given and answers "ACCEPTED <to>";
GET /messages gives back the recorded messages as a JSON list.
Usage: gateway.py <record file> [port]
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

RECORD = sys.argv[1]
PORT = int(sys.argv[2]) if len(sys.argv) > 2 else 8091


class Gateway(BaseHTTPRequestHandler):
    def answer(self, code, text, kind="text/plain"):
        body = text.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", kind + "; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        url = urlsplit(self.path)
        if url.path == "/messages":
            with open(RECORD, encoding="utf-8") as f:
                return self.answer(200, "[" + ",".join(line.strip() for line in f if line.strip()) + "]", "application/json")
        if url.path != "/send":
            return self.answer(404, "unknown")
        query = parse_qs(url.query, keep_blank_values=True)
        to, text = query.get("to", [""])[0], query.get("text", [""])[0]
        if not to:
            return self.answer(400, "REJECTED no recipient")
        with open(RECORD, "a", encoding="utf-8") as f:
            f.write(json.dumps({"to": to, "text": text}) + "\n")
        self.answer(200, "ACCEPTED " + to)

    def log_message(self, *args):
        pass


open(RECORD, "a").close()
HTTPServer(("127.0.0.1", PORT), Gateway).serve_forever()
