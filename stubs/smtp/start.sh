#!/bin/bash
# Stand-in start script for the mail server: makes a local CA and a "localhost" server certificate (openssl),
# trusts the CA in the system store and in Mono's (cert-sync), then starts smtp_server.py (aiosmtpd) in the
# background on localhost:2525 and waits until it answers. Account iris@localhost / iris, maildir
# /tmp/security-mail (SMTP_PORT, SMTP_USER, SMTP_PASSWORD, SMTP_MAILDIR, SMTP_STATE override). Run as root.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
state="${SMTP_STATE:-/tmp/smtp-stand-in}"
export SMTP_PORT="${SMTP_PORT:-2525}"
export SMTP_MAILDIR="${SMTP_MAILDIR:-/tmp/security-mail}"
export SMTP_CERT="$state/server.crt" SMTP_KEY="$state/server.key"
answers() { (exec 3<>"/dev/tcp/127.0.0.1/$SMTP_PORT") 2>/dev/null; }
if answers; then
    echo "smtp stand-in already answers on port $SMTP_PORT"; exit 0
fi
mkdir -p "$state"
cd "$state"
if [ ! -f ca.crt ] || [ ! -f server.crt ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -sha256 -keyout ca.key -out ca.crt \
        -subj "/CN=Security stand-in local CA" \
        -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -sha256 -keyout server.key -out server.csr -subj "/CN=localhost" 2>/dev/null
    printf '%s\n' "basicConstraints=CA:FALSE" "keyUsage=critical,digitalSignature,keyEncipherment" \
        "extendedKeyUsage=serverAuth" "subjectAltName=DNS:localhost,IP:127.0.0.1" > server.ext
    openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -sha256 \
        -extfile server.ext -out server.crt 2>/dev/null
fi
if ! cmp -s ca.crt /usr/local/share/ca-certificates/security-stand-in-ca.crt; then
    cp ca.crt /usr/local/share/ca-certificates/security-stand-in-ca.crt
    update-ca-certificates >/dev/null
    cert-sync --quiet /etc/ssl/certs/ca-certificates.crt
fi
nohup /usr/bin/python3 "$here/smtp_server.py" >>"$state/smtp.log" 2>&1 &
echo $! > "$state/smtp.pid"
for i in $(seq 50); do
    if answers; then
        echo "smtp stand-in on localhost:$SMTP_PORT (pid $(cat "$state/smtp.pid")), maildir $SMTP_MAILDIR"; exit 0
    fi
    sleep 0.2
done
echo "smtp stand-in did not start; see $state/smtp.log" >&2; exit 1
