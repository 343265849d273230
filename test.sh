#!/bin/bash
# Builds the site, starts a copy of it with a fresh database on free local ports,
# runs the HTTP tests against it and stops what it started.
set -e
cd "$(dirname "$0")"
free_port() { python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'; }
dotnet build src/WebApplication5 -nologo -v q
SITE=$(mktemp -d)
cp -r src/WebApplication5/. "$SITE"
rm -rf "$SITE"/obj "$SITE"/images "$SITE"/App_Data/{userModel.db,run,mail.log}
export PORT=$(free_port) FCGI_PORT=$(free_port) SMTP_PORT=$(free_port) SITE NO_BUILD=1
sed -i "s/port=\"2525\"/port=\"$SMTP_PORT\"/" "$SITE/Web.config"
./start.sh > "$SITE/start.log" 2>&1 &
trap 'kill $!; sleep 1; rm -rf "$SITE"' EXIT
for i in $(seq 120); do curl -sf -o /dev/null "http://127.0.0.1:$PORT/Default1/hot" && break; sleep 1; done
SITE_URL=http://127.0.0.1:$PORT MAIL_LOG=$SITE/App_Data/mail.log DATABASE=$SITE/App_Data/userModel.db dotnet test tests/WebApplication5.Tests
