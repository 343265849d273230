#!/bin/bash
# Builds and starts the site on http://127.0.0.1:$PORT/: fastcgi-mono-server4 behind nginx,
# with aiosmtpd as the mail host. Stays in the foreground until stopped (Ctrl-C).
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}; FCGI_PORT=${FCGI_PORT:-$((PORT + 1000))}; SMTP_PORT=${SMTP_PORT:-2525}
SITE=$(realpath "${SITE:-src/WebApplication5}")
[ -n "$NO_BUILD" ] || dotnet build src/WebApplication5 -nologo -v q
RUN=$SITE/App_Data/run
mkdir -p "$RUN" "$SITE/images/posts" "$SITE/images/dp"
[ -f "$SITE/App_Data/userModel.db" ] || sqlite3 "$SITE/App_Data/userModel.db" < "$SITE/App_Data/schema.sql"
trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap 'exit 1' INT TERM
PYTHONUNBUFFERED=1 aiosmtpd -n -l 127.0.0.1:$SMTP_PORT >> "$SITE/App_Data/mail.log" 2>&1 &
fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT > "$RUN/mono.log" 2>&1 &
cat > "$RUN/nginx.conf" <<CONF
worker_processes 1; pid $RUN/nginx.pid; daemon off; error_log $RUN/nginx-error.log;
events {}
http {
  access_log $RUN/access.log; client_max_body_size 20m;
  client_body_temp_path $RUN/body; fastcgi_temp_path $RUN/fastcgi; proxy_temp_path $RUN/proxy;
  uwsgi_temp_path $RUN/uwsgi; scgi_temp_path $RUN/scgi;
  server {
    listen 127.0.0.1:$PORT; root $SITE;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
    }
  }
}
CONF
echo "Serving http://127.0.0.1:$PORT/ (mail: $SITE/App_Data/mail.log)"
nginx -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf" &
wait $!
