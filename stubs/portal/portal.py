#!/usr/bin/env python3
# Stand-in for the game portal (login.gameportal.example): start parameters, update files, error reports.
import argparse
import os
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Handler(BaseHTTPRequestHandler):
    data = ''

    def answer(self, code, body, ctype='text/plain; charset=utf-8'):
        if isinstance(body, str):
            body = body.encode('utf-8')
        self.send_response(code)
        self.send_header('Content-Type', ctype)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def params_line(self, agent):
        with open(os.path.join(self.data, 'params.txt'), encoding='utf-8') as f:
            for line in f:
                line = line.strip()
                if not line or line.startswith('#'):
                    continue
                fields = dict(p.split('=', 1) for p in line.split('&') if '=' in p)
                if fields.get('agent') == agent:
                    return line
        return None

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        path = urllib.parse.unquote(url.path)
        if path == '/exe/get_start_params.php':
            agent = urllib.parse.parse_qs(url.query).get('agent', [''])[0]
            line = self.params_line(agent) if agent else None
            self.answer(200, line if line is not None else '-1 unknown agent')
        elif path.startswith('/update/'):
            rel = path[len('/update/'):]
            file = os.path.join(self.data, 'update', *rel.split('/'))
            if '..' in rel.split('/') or not os.path.isfile(file):
                self.answer(404, 'not found')
            else:
                with open(file, 'rb') as f:
                    self.answer(200, f.read(), 'application/octet-stream')
        else:
            self.answer(404, 'not found')

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0)).decode('utf-8', 'replace')
        if urllib.parse.urlsplit(self.path).path != '/exe/report_error.php':
            self.answer(404, 'not found')
            return
        text = body + '\n'
        if self.headers.get('Content-Type', '').startswith('application/x-www-form-urlencoded'):
            for name, value in urllib.parse.parse_qsl(body, keep_blank_values=True):
                text += '%s=%s\n' % (name, value)
        with open(os.path.join(self.data, 'reports.txt'), 'a', encoding='utf-8') as f:
            f.write(text + '-' * 40 + '\n')
        self.answer(200, '1')


def main():
    ap = argparse.ArgumentParser(description='game portal stand-in')
    ap.add_argument('--bind', default='127.0.0.1')
    ap.add_argument('--port', type=int, default=80)
    ap.add_argument('--data', default=os.path.join(os.path.dirname(os.path.abspath(__file__)), 'data'))
    a = ap.parse_args()
    Handler.data = a.data
    ThreadingHTTPServer((a.bind, a.port), Handler).serve_forever()


if __name__ == '__main__':
    main()
