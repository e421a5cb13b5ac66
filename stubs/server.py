"""Stand-in for the update server at http://updates.example/.

Reached through http_proxy, so every request line holds the whole URL; the file is served by
that URL's path from the folder www/ beside this script. Usage: python3 server.py [port]
(default 8399), bound to 127.0.0.1.
"""
import functools
import http.server
import os
import sys
import urllib.parse


class Handler(http.server.SimpleHTTPRequestHandler):
    def translate_path(self, path):
        return super().translate_path(urllib.parse.urlsplit(path).path)


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8399
    root = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'www')
    http.server.ThreadingHTTPServer(('127.0.0.1', port), functools.partial(Handler, directory=root)).serve_forever()
