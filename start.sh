#!/usr/bin/env bash
# Builds the web application, creates the database from schema.sql when it is absent and serves the
# application on 127.0.0.1:$PORT (default 8080) through fastcgi-mono-server4 ($FCGI_PORT, default 9000) and nginx.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
WEB=$(pwd)/src
dotnet build src -nologo -v q
[ -f src/App_Data/welririx.db ] || sqlite3 src/App_Data/welririx.db < src/App_Data/schema.sql
RUN=$(mktemp -d)
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN;
    fastcgi_temp_path $RUN;
    server {
        listen 127.0.0.1:$PORT;
        root $WEB;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null' EXIT INT TERM
fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:$FCGI_PORT &
nginx -c "$RUN/nginx.conf" &
echo "http://127.0.0.1:$PORT/Default.aspx"
wait
