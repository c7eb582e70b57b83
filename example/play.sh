#!/usr/bin/env bash
# Builds the game, starts the server stand-in on 127.0.0.1 and runs the example host, which reads
# typed commands from standard input; the server stops when the example ends.
# Usage: bash example/play.sh [--port N] [example options: --data FOLDER --scene Menu|Battle|Facebook]
#   [server options: --sheets DIR --codes FILE --min-version V --new-content KEY,KEY --daily-message TEXT --personal-warning TEXT]
set -euo pipefail
cd "$(dirname "$0")/.."
port=5080
server_args=()
example_args=()
while [ $# -ge 2 ]; do
	case $1 in
		--port) port=$2 ;;
		--sheets|--codes|--min-version|--new-content|--daily-message|--personal-warning) server_args+=("$1" "$2") ;;
		*) example_args+=("$1" "$2") ;;
	esac
	shift 2
done
dotnet build RenraVio.slnx -v q -nologo >/dev/null
log=$(mktemp)
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$port" ${server_args[@]+"${server_args[@]}"} > "$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; rm -f "$log"' EXIT
until grep -q listening "$log"; do sleep 0.2; done
dotnet example/bin/Debug/net10.0/RenraVio.Example.dll --server "http://127.0.0.1:$port/" ${example_args[@]+"${example_args[@]}"}
