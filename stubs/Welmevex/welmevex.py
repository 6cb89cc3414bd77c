# Stand-in for the Welmevex licence and update SOAP service (http://localhost:8089/Welmevex.asmx): it always refuses.
# GetKey -> BLOCKED_ERROR, ExtractSFID -> NO_SFIDF_ERROR, GetUpdate -> an UploadData with no upl_ID and no upl_URL.
# Answers are SOAP 1.1 document/literal, namespace http://tempuri.org/, as the client proxy Reference.cs expects.
import os
import re
import sys
from xml.sax.saxutils import escape
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

NS = "http://tempuri.org/"
PATH = "/Welmevex.asmx"

# operation -> inner XML of <{op}Response>
ANSWERS = {
    "GetKey": "<GetKeyResult>BLOCKED_ERROR</GetKeyResult>",
    "ExtractSFID": "<ExtractSFIDResult>NO_SFIDF_ERROR</ExtractSFIDResult>",
    "GetUpdate": "<GetUpdateResult />",
}

ENVELOPE = ('<?xml version="1.0" encoding="utf-8"?>'
            '<soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"'
            ' xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"'
            ' xmlns:xsd="http://www.w3.org/2001/XMLSchema">'
            '<soap:Body>{body}</soap:Body></soap:Envelope>')


def fault(text):
    return ('<soap:Fault><faultcode>soap:Client</faultcode>'
            '<faultstring>{0}</faultstring></soap:Fault>').format(escape(text))


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def send(self, status, body, ctype="text/xml; charset=utf-8"):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        if self.path.split("?")[0].lower() != PATH.lower():
            self.send(404, "not found", "text/plain; charset=utf-8")
        else:
            self.send(200, "Welmevex stand-in: POST SOAP 1.1 to this address.", "text/plain; charset=utf-8")

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        request = self.rfile.read(length).decode("utf-8", "replace")
        if self.path.split("?")[0].lower() != PATH.lower():
            self.send(404, "not found", "text/plain; charset=utf-8")
            return
        action = (self.headers.get("SOAPAction") or "").strip('"')
        op = action[len(NS):] if action.startswith(NS) else ""
        if not op:  # no SOAPAction: take the first element inside <Body>
            m = re.search(r"<(?:\w+:)?Body[^>]*>\s*<(?:\w+:)?(\w+)", request)
            op = m.group(1) if m else ""
        if op in ANSWERS:
            body = '<{0}Response xmlns="{1}">{2}</{0}Response>'.format(op, NS, ANSWERS[op])
            self.send(200, ENVELOPE.format(body=body))
        else:
            self.send(500, ENVELOPE.format(body=fault("Unknown operation: " + op)))

    def log_message(self, fmt, *args):
        sys.stderr.write("welmevex: " + (fmt % args) + "\n")


if __name__ == "__main__":
    port = int(os.environ.get("WELMEVEX_PORT", "8089"))
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
