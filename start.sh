#!/usr/bin/env bash
# Builds the site and serves it at http://127.0.0.1:8080/: nginx and Mono's FastCGI server stand in for IIS.
cd "$(dirname "$0")" && dotnet build src/UpdLoadDemo || exit 1
trap 'kill 0' EXIT
fastcgi-mono-server4 /applications=/:src/UpdLoadDemo /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD" -c nginx.conf
