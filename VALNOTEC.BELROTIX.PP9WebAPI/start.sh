#!/bin/sh
# Starts the PP9 Web API on 127.0.0.1: Mono's FastCGI server runs the site folder (Global.asax, Web.config,
# bin/) and nginx passes the HTTP requests to it.
#   start.sh [site-folder]    start both (in the background) and wait until the site answers
#   start.sh stop             stop both
# Settings (environment): PP9WEBAPI_PORT (HTTP port, 8090), PP9WEBAPI_FASTCGI_PORT (9090),
# PP9WEBAPI_RUN (folder for the nginx configuration, logs and process ids, /tmp/pp9webapi).
# Needs Debian's nginx-light and mono-fastcgi-server4.
set -e

RUN=${PP9WEBAPI_RUN:-/tmp/pp9webapi}
PORT=${PP9WEBAPI_PORT:-8090}
FASTCGI_PORT=${PP9WEBAPI_FASTCGI_PORT:-9090}

stop() {
  for name in nginx fastcgi; do
    if [ -f "$RUN/$name.pid" ]; then
      kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true
      rm -f "$RUN/$name.pid"
    fi
  done
}

if [ "$1" = "stop" ]; then
  stop
  exit 0
fi

SITE=$(cd "${1:-$(dirname "$0")}" && pwd)
if [ ! -f "$SITE/Global.asax" ] || [ ! -d "$SITE/bin" ]; then
  echo "$SITE is not a built site (Global.asax, Web.config, bin/)" >&2
  exit 1
fi

stop
mkdir -p "$RUN/temp"

cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/temp/client_body;
  proxy_temp_path $RUN/temp/proxy;
  fastcgi_temp_path $RUN/temp/fastcgi;
  uwsgi_temp_path $RUN/temp/uwsgi;
  scgi_temp_path $RUN/temp/scgi;
  server {
    listen 127.0.0.1:$PORT;
    server_name _;
    root $SITE;
    location / {
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_read_timeout 600s;
    }
  }
}
CONF

MONO_IOMAP=all setsid fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FASTCGI_PORT \
  /loglevels=Standard /logfile="$RUN/fastcgi.log" > "$RUN/fastcgi-out.log" 2>&1 < /dev/null &
echo $! > "$RUN/fastcgi.pid"

nginx -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf" -p "$RUN"

# The first request starts the application (Global.asax); wait until the site answers.
i=0
while true; do
  code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/" || true)
  [ "$code" != "000" ] && [ "$code" != "502" ] && break
  i=$((i + 1))
  if [ $i -ge 60 ]; then
    echo "the site did not answer on 127.0.0.1:$PORT; see $RUN" >&2
    stop
    exit 1
  fi
  sleep 1
done
echo "PP9 Web API: http://127.0.0.1:$PORT/api/ (site $SITE)"
