#!/usr/bin/env python3
"""Stands in for the two charge sites that the Giant and NetEase plug-ins post to, which this
machine can't reach. It serves as the http proxy that Mono's web requests take from http_proxy, and
answers for each site by the request's host; https arrives as CONNECT and is answered with TLS
under the certificate given.

Cards: a line "CARDNO PASSWORD" in the file that PAYSITE_CARDS names issues a card; the file is
read at each charge, and a card charges once.

Usage: paysite.py CERT KEY  (prints the port it listens on, on 127.0.0.1)
"""
import html
import os
import re
import secrets
import ssl
import sys
import threading
from email.parser import BytesParser
from email.policy import HTTP
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

JR_HOST = "pay.ztgame.com"
WY_HOST = "pay.163.com"
WY_FAIL = "/jsp/chargeFail.jsp"
REASONS = {"-1": "卡号或密码错误", "-2": "该卡已被使用"}

used_cards = set()
sessions = set()
lock = threading.Lock()


def use_card(card_no, password):
    """Charges the card once: None when it did, else the errorID of the refusal."""
    with open(os.environ["PAYSITE_CARDS"], encoding="utf-8") as cards:
        issued = dict(fields for fields in map(str.split, cards) if len(fields) == 2)
    with lock:
        if issued.get(card_no) != password:
            return "-1"
        if card_no in used_cards:
            return "-2"
        used_cards.add(card_no)
    return None


class PaySite(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    tls_host = None

    def do_CONNECT(self):
        self.send_response(200, "Connection established")
        self.end_headers()
        tls = self.server.tls.wrap_socket(self.connection, server_side=True)
        inner = type("Tls", (PaySite,), {"tls_host": self.path.split(":")[0]})
        inner(tls, self.client_address, self.server)
        self.close_connection = True

    def do_GET(self):
        self.route("GET")

    def do_POST(self):
        self.route("POST")

    def route(self, method):
        url = urlsplit(self.path)
        host = url.hostname or self.tls_host or self.headers.get("Host", "").split(":")[0]
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if host == JR_HOST and url.path == "/qfillcard.php":
            self.jr(method, body)
        elif host == WY_HOST and method == "POST" and url.path == "/servlet/controller":
            self.wy_charge(body)
        elif host == WY_HOST and url.path == WY_FAIL:
            reason = REASONS.get(parse_qs(url.query).get("errorID", [""])[0], "充值失败")
            self.answer('<html><body><h3>%s&nbsp;&nbsp;<a href="/servlet/controller?operation=fillvalue">'
                        '[返回继续充值]</a></h3></body></html>' % reason)
        else:
            self.answer("<html><body>no such page</body></html>", 404)

    def jr(self, method, body):
        """The Giant charge page: a GET opens a session, a multipart POST within it charges."""
        if method == "GET":
            session = secrets.token_hex(16)
            with lock:
                sessions.add(session)
            return self.answer('<html><body><form method="post" enctype="multipart/form-data">'
                               '</form></body></html>', cookie="PHPSESSID=" + session)
        cookie = re.search(r"PHPSESSID=(\w+)", self.headers.get("Cookie", ""))
        if not cookie or cookie.group(1) not in sessions:
            return self.jr_page("会话已过期,请重新打开充值页面")
        form = BytesParser(policy=HTTP).parsebytes(
            b"Content-Type: " + self.headers["Content-Type"].encode() + b"\r\n\r\n" + body)
        fields = {part.get_param("name", header="content-disposition"): part.get_payload(decode=True).decode("utf-8")
                  for part in form.iter_parts()}
        refused = use_card(fields.get("cardcode", ""), fields.get("cardpassword", ""))
        account = fields.get("account", "")
        self.jr_page(REASONS[refused] if refused else "成功充值到帐号%s" % account)

    def jr_page(self, message):
        self.answer('<html><body><span class="fontRed" style="font-size:14px">%s</span></body></html>'
                    % html.escape(message))

    def wy_charge(self, body):
        """The NetEase card form: the page names the account on success, else heads to the failure page."""
        form = {k: v[0] for k, v in parse_qs(body.decode("utf-8"), keep_blank_values=True).items()}
        refused = use_card(form.get("cardNo", ""), form.get("cardPass", ""))
        if refused:
            return self.answer('<html><head><META HTTP-EQUIV=REFRESH CONTENT="0;URL=http://%s%s?errorID=%s">'
                               '</head></html>' % (WY_HOST, WY_FAIL, refused))
        self.answer("<html><body>帐号%s充值成功</body></html>" % html.escape(form.get("ursName", "")))

    def answer(self, page, status=200, cookie=None):
        data = page.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        if cookie:
            self.send_header("Set-Cookie", cookie + "; path=/")
        self.end_headers()
        self.wfile.write(data)


def main(cert, key):
    server = ThreadingHTTPServer(("127.0.0.1", 0), PaySite)
    server.tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    server.tls.load_cert_chain(cert, key)
    print(server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main(*sys.argv[1:3])
