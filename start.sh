#!/usr/bin/env bash
# Builds the site and starts it on http://127.0.0.1:8080/ : PostgreSQL (a fresh database loaded from db/),
# the SQL Server stand-in (stubs/SqlServer) on 127.0.0.1:1433, the mail server (aiosmtpd, STARTTLS) on 127.0.0.1:587,
# the SMS gateway stand-in (stubs/SmsGateway) on 127.0.0.1:8091, fastcgi-mono-server4 and nginx.
# Everything it starts runs from .run/ and is ended by ./stop.sh.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN="$ROOT/.run"
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
PGPORT=${PGPORT:-54320}
"$ROOT/stop.sh" >/dev/null 2>&1 || true
mkdir -p "$RUN"

wait_port() { for _ in $(seq 1 "${3:-120}"); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.5; done; echo "$2 did not start" >&2; return 1; }

echo "== build"
dotnet build "$ROOT/src/SelriNo.csproj" -c Release -nologo -v q -clp:ErrorsOnly
dotnet build "$ROOT/stubs/SqlServer" -c Release -nologo -v q -clp:ErrorsOnly

echo "== PostgreSQL"
rm -rf "$RUN/pg"; mkdir -p "$RUN/pg"; chown postgres "$RUN/pg"; chmod 700 "$RUN/pg"
touch "$RUN/postgres.log"; chown postgres "$RUN/postgres.log"
runuser -u postgres -- "$PGBIN/initdb" -D "$RUN/pg" -U postgres -A trust -E UTF8 --locale=C.UTF-8 >"$RUN/initdb.log"
runuser -u postgres -- "$PGBIN/pg_ctl" -D "$RUN/pg" -l "$RUN/postgres.log" -w \
  -o "-c listen_addresses=127.0.0.1 -c port=$PGPORT -c unix_socket_directories=/tmp" start >/dev/null
PSQL=(psql -h 127.0.0.1 -p "$PGPORT" -U postgres -v ON_ERROR_STOP=1 -q)
"${PSQL[@]}" -d postgres -c "create database selrino"

echo "== SQL Server stand-in"
# It applies its own T-SQL functions and operators first; the app's schema is loaded after them.
nohup dotnet "$ROOT/stubs/SqlServer/bin/Release/net10.0/SqlServerStandIn.dll" --port 1433 --schema "$ROOT/db" \
  --pg "Host=127.0.0.1;Port=$PGPORT;Username=postgres;Database=selrino" >"$RUN/standin.log" 2>&1 &
echo $! >"$RUN/standin.pid"
wait_port 1433 "the SQL Server stand-in"
for f in $(cd "$ROOT/db" && LC_ALL=C ls *.sql); do "${PSQL[@]}" -d selrino -f "$ROOT/db/$f" >/dev/null; done

echo "== mail server and SMS gateway"
# Debian's aiosmtpd with the handler stubs/MailServer/labmailbox.py keeps each message in the maildir .run/mail/box.
# Its certificate, made here, is trusted by the site's Mono through its user store of trusted roots (the PEM file
# <subject hash>.0 in ~/.config/.mono/new-certs/Trust, the form cert-sync writes), under a HOME of its own in .run/.
# Mono's TLS client offers only signature algorithms that OpenSSL 3 refuses at its default security level, so the
# server's OpenSSL runs at level 0.
rm -rf "$RUN/mail"; mkdir -p "$RUN/mail"
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1 \
  -keyout "$RUN/mail/key.pem" -out "$RUN/mail/cert.pem" 2>/dev/null
TRUST="$RUN/home/.config/.mono/new-certs/Trust"; rm -rf "$RUN/home"; mkdir -p "$TRUST"
for h in hash subject_hash_old; do cp "$RUN/mail/cert.pem" "$TRUST/$(openssl x509 -noout -$h -in "$RUN/mail/cert.pem").0"; done
printf '%s\n' 'openssl_conf = conf' '[conf]' 'ssl_conf = ssl' '[ssl]' 'system_default = tls' '[tls]' 'CipherString = DEFAULT@SECLEVEL=0' \
  >"$RUN/mail/openssl.cnf"
OPENSSL_CONF="$RUN/mail/openssl.cnf" PYTHONPATH="$ROOT/stubs/MailServer" nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:587 \
  --tlscert "$RUN/mail/cert.pem" --tlskey "$RUN/mail/key.pem" -c labmailbox.LabMailbox "$RUN/mail/box" >"$RUN/mail.log" 2>&1 &
echo $! >"$RUN/mail.pid"
rm -f "$RUN/sms.jsonl"
nohup /usr/bin/python3 "$ROOT/stubs/SmsGateway/gateway.py" "$RUN/sms.jsonl" 8091 >"$RUN/sms.log" 2>&1 &
echo $! >"$RUN/sms.pid"
wait_port 587 "the mail server"
wait_port 8091 "the SMS gateway stand-in"

echo "== site"
mkdir -p "$ROOT/site/OutputReport/pdf"
cd "$ROOT/site"
HOME="$RUN/home" MONO_IOMAP=all nohup fastcgi-mono-server4 --applications=/:"$ROOT/site" --socket=tcp:127.0.0.1:9000 \
  --printlog --loglevels=Standard >"$RUN/fastcgi.log" 2>&1 &
echo $! >"$RUN/fastcgi.pid"
wait_port 9000 "fastcgi-mono-server4"
sed "s|@RUN@|$RUN|g; s|@SITE@|$ROOT/site|g" "$ROOT/nginx.conf" >"$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf" -p "$RUN"
wait_port 8080 "nginx"
curl -s -o /dev/null --max-time 300 http://127.0.0.1:8080/Default.aspx || true
echo "started: http://127.0.0.1:8080/Default.aspx"
