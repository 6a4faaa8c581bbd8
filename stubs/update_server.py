# Stand-in for the maker's update server, which can't be had here: answers
# GetUpdates.php?ProjectId=... as CUpdater.SendAndGet reads it, over the proxy's
# tunnel with TLS as projects.melvevo.example (update_server.pem, a self-signed
# certificate and its key, made for this stand-in).
# Usage: python3 stubs/update_server.py PORT FILE
# FILE: one project a line, ProjectId<TAB>first value<TAB>second value.
import os
import ssl
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import escape


def find_project(p_strFile, p_strProjectId):
    with open(p_strFile, encoding='utf-8') as f:
        for strLine in f:
            straFields = strLine.rstrip('\r\n').split('\t')
            if len(straFields) == 3 and straFields[0] == p_strProjectId:
                return straFields[1:]
    return None


class CUpdateHandler(BaseHTTPRequestHandler):
    def do_CONNECT(self):
        self.send_response(200)
        self.end_headers()
        ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        ctx.load_cert_chain(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'update_server.pem'))
        self.connection = ctx.wrap_socket(self.connection, server_side=True)
        self.rfile = self.connection.makefile('rb')
        self.wfile = self.connection.makefile('wb')
        self.close_connection = False

    def do_GET(self):
        url = urlsplit(self.path)
        if not url.path.endswith('/GetUpdates.php'):
            self.send_error(404)
            return
        strProjectId = parse_qs(url.query).get('ProjectId', [''])[0]
        straValues = find_project(sys.argv[2], strProjectId)
        strRows = ''
        if straValues:
            strRows = '<Update><Version>%s</Version><Link>%s</Link></Update>' % tuple(escape(s) for s in straValues)
        body = ('<?xml version="1.0" encoding="utf-8"?><Updates>%s</Updates>' % strRows).encode('utf-8')
        self.send_response(200)
        self.send_header('Content-Type', 'text/xml; charset=utf-8')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == '__main__':
    HTTPServer(('127.0.0.1', int(sys.argv[1])), CUpdateHandler).serve_forever()
