#!/bin/sh
# Runs the iService site (007 pages + iService.asmx) under Mono: fastcgi-mono-server4 on
# 127.0.0.1:9000 behind nginx on 127.0.0.1:8080 (Debian packages mono-fastcgi-server4, nginx-light).
#   hosting/start.sh          build the site's bin/ (and fetch js/jquery.min.js with npm), start both servers
#   hosting/start.sh stop     stop both servers
# Environment: RUN_DIR (pids, logs, nginx temp; default /tmp/iservice-site-run),
#   SKIP_BUILD=1 (use bin/ as it is), BUILD_ARGS (extra dotnet build arguments),
#   SITE_DIR (site folder; default the 007 folder this script lives in).
set -e

HOSTING="$(cd "$(dirname "$0")" && pwd)"
SITE="${SITE_DIR:-$(dirname "$HOSTING")}"
SITE="$(cd "$SITE" && pwd)"
RUN="${RUN_DIR:-/tmp/iservice-site-run}"
CONF="$HOSTING/nginx.conf"

stop() {
	if [ -f "$RUN/nginx.pid" ]; then
		kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
	fi
	if [ -f "$RUN/fastcgi.pid" ]; then
		kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
		rm -f "$RUN/fastcgi.pid"
	fi
	echo "stopped"
}

if [ "$1" = "stop" ]; then
	stop
	exit 0
fi

mkdir -p "$RUN/tmp"
ln -sfn "$SITE" "$RUN/site"

# the site's bin/ holds 007 and everything it references (008, 009, 006, 004, 003, 010, stubs, packages)
if [ "$SKIP_BUILD" != "1" ]; then
	dotnet build "$SITE/SolriVan.iService.WebApp.Site.csproj" -c Release -o "$SITE/bin" $BUILD_ARGS
	# the pages link js/jquery.min.js: the npm package jquery at a pinned version (not in git)
	npm install --prefix "$RUN/npm" --no-save --no-audit --no-fund jquery@3.7.1
	cp "$RUN/npm/node_modules/jquery/dist/jquery.min.js" "$SITE/js/jquery.min.js"
fi

# fastcgi-mono-server4 serves the ASP.NET application (xsp4 dies at start on this Mono)
if [ -f "$RUN/fastcgi.pid" ] && kill -0 "$(cat "$RUN/fastcgi.pid")" 2>/dev/null; then
	echo "fastcgi-mono-server4 already running (pid $(cat "$RUN/fastcgi.pid"))"
else
	nohup fastcgi-mono-server4 "/applications=/:$SITE" /socket=tcp:127.0.0.1:9000 \
		"/logfile=$RUN/fastcgi.log" /loglevels=Standard >"$RUN/fastcgi.out" 2>&1 &
	echo $! >"$RUN/fastcgi.pid"
fi

# the site writes its error logs (iService.asmx.<Method>.log) beside iService.asmx
[ -w "$SITE" ] || echo "warning: $SITE is not writable; the service cannot write its logs"

if [ -f "$RUN/nginx.pid" ] && kill -0 "$(cat "$RUN/nginx.pid")" 2>/dev/null; then
	echo "nginx already running (pid $(cat "$RUN/nginx.pid"))"
else
	nginx -p "$RUN/" -c "$CONF"
fi

echo "site $SITE on http://127.0.0.1:8080/ (logs and pids in $RUN)"
