#!/usr/bin/env bash
# Serves the example site on 127.0.0.1:$PORT (default 8080) through nginx and mono-fastcgi-server4;
# the FastCGI server listens on $PORT + 1. Stops both on Ctrl-C or SIGTERM.
set -euo pipefail
site="$(cd "$(dirname "$0")" && pwd)"
port="${PORT:-8080}"
fcgi=$((port + 1))
dotnet build -v q -nologo "$site/../src/WebUploader/PxUploader/PxUploader.csproj"
mkdir -p "$site/bin"
cp "$site/../src/WebUploader/PxUploader/bin/Debug/net48/PxUploader.dll" "$site/bin/"

run="$(mktemp -d)"
chmod 777 "$run"
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  client_max_body_size 100m;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
CONF

stop() {
  kill $(jobs -p) 2>/dev/null || true
  wait || true
  rm -rf "$run"
}
trap stop EXIT
trap 'exit 0' INT TERM
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi &
nginx -c "$run/nginx.conf" &
echo "PxUploader example: http://127.0.0.1:$port/Default.aspx"
wait -n
