#!/bin/bash
# Builds the project and serves it on http://127.0.0.1:8080, with its database and the
# Instagram API stand-in, until Ctrl+C; then stops all that it started.
set -e
cd "$(dirname "$0")"
ROOT=$PWD/JsonControllers
dotnet build -nologo -v q $ROOT/JsonControllers.csproj
mkdir -p $ROOT/App_Data .run
sqlite3 $ROOT/App_Data/Json.db < JsonEntity/Instagrams.sql
trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap exit INT TERM
python3 stubs/instagram_api.py 8081 &
fastcgi-mono-server4 /applications=/:$ROOT /socket=tcp:127.0.0.1:9000 &
nginx -p $PWD/.run/ -c $PWD/nginx.conf &
wait
