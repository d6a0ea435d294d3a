"""Stand-in for the Instagram API, which can't be reached from here.

Answers GET /v1/tags/{tag}/media/recent?count=N&access_token=T with {"data": [...]}: the items
of media.json beside this file that carry that tag, in the file's order, at most N.
Usage: python3 instagram_api.py PORT
"""
import json, os, re, sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlparse

MEDIA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "media.json")


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        match = re.fullmatch(r"/v1/tags/([^/]+)/media/recent", url.path)
        query = parse_qs(url.query)
        if not match or "access_token" not in query:
            return self.send_error(400)
        with open(MEDIA) as f:
            items = [i for i in json.load(f) if match.group(1) in i["tags"]]
        body = json.dumps({"data": items[:int(query.get("count", ["20"])[0])]}).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
