# Stand-in for the maker's event-log (trace) service that DoPatch posts its JSON events to
# (UnityEventLogAddress): takes each POST, appends its body as one line to a file, answers 200.
# Usage: /usr/bin/python3 eventlog_receiver.py PORT FILE
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        with open(sys.argv[2], "ab") as log:
            log.write(body.replace(b"\n", b" ") + b"\n")
        self.send_response(200)
        self.send_header("Content-Length", "0")
        self.end_headers()

    def log_message(self, *args):
        pass


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
