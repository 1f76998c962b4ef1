#!/usr/bin/env bash
# Ends what ./start.sh started (by pid).
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN="$ROOT/.run"
[ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -p "$RUN" -s stop 2>/dev/null
for p in fastcgi standin mail sms; do
  [ -f "$RUN/$p.pid" ] && kill "$(cat "$RUN/$p.pid")" 2>/dev/null
  rm -f "$RUN/$p.pid"
done
[ -d "$RUN/pg" ] && runuser -u postgres -- "$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)/pg_ctl" -D "$RUN/pg" -m fast stop >/dev/null 2>&1
rm -f "$RUN/nginx.pid"
exit 0
