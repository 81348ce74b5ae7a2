#!/usr/bin/env python3
"""Stand-in for the SMS gateways, which can't be reached here. Usage: sms_gateway.py PORT LOG
(listens on 127.0.0.1; LOG is the file every message is recorded in, one JSON object a line).

- The generic HTTP provider: POST /token gives {"access_token": ...} for any non-empty request;
  POST /sms (or any other path) takes the message. A request with an Authorization header must
  carry a token from /token, else it is refused with 401.
- BridaRex's SOAP service (POST /SmsProxy.asmx): sendSms, getCredit, getStatus, getOriginator,
  confirmSms and abortSms, named by the SOAPAction header; the requestXml of sendSms is recorded.
"""
import html, json, re, secrets, sys, threading, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

NS = "https://webservice.bridarex.com.tr/SmsProxy"
OPERATIONS = {"sendSms", "getCredit", "getStatus", "getOriginator", "confirmSms", "abortSms"}
tokens = set()
lock = threading.Lock()


class Gateway(BaseHTTPRequestHandler):
    def answer(self, status, body, content_type="application/json"):
        data = body.encode()
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        # Each answer closes its connection, so a client never sends the next request on a closed one.
        self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(data)

    def record(self, kind, body):
        with lock, open(LOG, "a", encoding="utf-8") as log:
            log.write(json.dumps({"time": time.strftime("%Y-%m-%dT%H:%M:%S"), "kind": kind, "path": self.path, "body": body}, ensure_ascii=False) + "\n")

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8", "replace")
        if self.path.lower().startswith("/smsproxy.asmx"):
            return self.soap(body)
        if self.path.rstrip("/").lower().endswith("/token"):
            if not body.strip():
                return self.answer(400, json.dumps({"error": "empty token request"}))
            token = secrets.token_hex(16)
            tokens.add(token)
            return self.answer(200, json.dumps({"access_token": token}))
        authorization = self.headers.get("Authorization")
        if authorization is not None and authorization.split()[-1] not in tokens:
            return self.answer(401, json.dumps({"error": "unknown token"}))
        self.record("http", body)
        return self.answer(200, json.dumps({"status": "queued"}))

    do_GET = do_POST

    def soap(self, body):
        operation = (self.headers.get("SOAPAction") or "").strip('"').rsplit("/", 1)[-1]
        if operation not in OPERATIONS:
            return self.answer(500, "<fault>unknown operation</fault>", "text/xml")
        request = re.search(r"<requestXml[^>]*>(.*?)</requestXml>", body, re.S)
        if operation == "sendSms":
            self.record("soap", html.unescape(request.group(1)) if request else "")
        envelope = ('<?xml version="1.0" encoding="utf-8"?><s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/"><s:Body>'
                    f'<{operation}Response xmlns="{NS}"><{operation}Result/></{operation}Response></s:Body></s:Envelope>')
        return self.answer(200, envelope, "text/xml; charset=utf-8")

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    LOG = sys.argv[2]
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Gateway).serve_forever()
