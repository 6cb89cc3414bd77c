# Stand-in for the mail server: Debian's python3-aiosmtpd on localhost:2525 with STARTTLS and AUTH PLAIN/LOGIN.
# One account: user "iris@localhost", password "iris" (SMTP_USER / SMTP_PASSWORD override them).
# Mail is accepted only after STARTTLS and AUTH; each message goes into the maildir SMTP_MAILDIR
# (default /tmp/security-mail, new mail in its new/ folder) with X-Envelope-From / X-Envelope-To added on top,
# so that Bcc recipients (which are not in the headers) can be seen too.
import asyncio
import logging
import mailbox
import os
import ssl
import warnings

from aiosmtpd.smtp import SMTP, AuthResult, LoginPassword

HOST = os.environ.get("SMTP_HOST", "localhost")
PORT = int(os.environ.get("SMTP_PORT", "2525"))
USER = os.environ.get("SMTP_USER", "iris@localhost")
PASSWORD = os.environ.get("SMTP_PASSWORD", "iris")
MAILDIR = os.environ.get("SMTP_MAILDIR", "/tmp/security-mail")
CERT = os.environ["SMTP_CERT"]
KEY = os.environ["SMTP_KEY"]


# Keep two known, expected notices out of the log: aiosmtpd's own use of its deprecated Session.login_data
# on each AUTH, and Python's notice that TLS 1.0 is deprecated (Mono needs it, see tls_context).
logging.getLogger("mail.log").addFilter(lambda record: "login_data is deprecated" not in record.getMessage())
warnings.filterwarnings("ignore", message="ssl.TLSVersion.TLSv1 is deprecated", category=DeprecationWarning)


def authenticator(server, session, envelope, mechanism, auth_data):
    ok = (isinstance(auth_data, LoginPassword)
          and auth_data.login.decode("utf-8", "replace") == USER
          and auth_data.password.decode("utf-8", "replace") == PASSWORD)
    return AuthResult(success=ok, handled=False)


class MaildirHandler:
    def __init__(self, path):
        self.box = mailbox.Maildir(path, create=True)

    async def handle_DATA(self, server, session, envelope):
        top = ("X-Envelope-From: {0}\r\nX-Envelope-To: {1}\r\n"
               .format(envelope.mail_from, ", ".join(envelope.rcpt_tos))).encode("utf-8")
        self.box.add(top + envelope.original_content)
        return "250 Message accepted for delivery"


def tls_context():
    ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    # Mono's SmtpClient (System.Net.Mail, Mono 6.8) negotiates STARTTLS with TLS 1.0 only, and OpenSSL 3
    # allows TLS 1.0 only at security level 0; without these two lines Mono's handshake fails.
    ctx.minimum_version = ssl.TLSVersion.TLSv1
    ctx.set_ciphers("DEFAULT:@SECLEVEL=0")
    ctx.load_cert_chain(CERT, KEY)
    return ctx


def main():
    handler = MaildirHandler(MAILDIR)
    context = tls_context()

    def factory():
        return SMTP(handler, hostname="localhost", tls_context=context, require_starttls=True,
                    auth_required=True, auth_require_tls=True, authenticator=authenticator)

    loop = asyncio.new_event_loop()
    server = loop.run_until_complete(loop.create_server(factory, host=HOST, port=PORT))
    print("smtp stand-in on {0}:{1}, maildir {2}".format(HOST, PORT, MAILDIR), flush=True)
    loop.run_until_complete(server.serve_forever())


if __name__ == "__main__":
    main()
