#!/usr/bin/env bash
# Starts the game's server stand-in and the Player together. Type the Player's commands (show, click ...);
# the server prints the SMS codes here too. Usage: bash example/play.sh [--data DIR] [--offline]
set -e
cd "$(dirname "$0")/.."
dotnet build -nologo -v q Game.slnx >/dev/null
PORT=${PORT:-8080}
ARGS=("$@")
[[ " $* " == *" --data "* ]] || ARGS+=(--data "${TMPDIR:-/tmp}/player-data")
# The server runs until this script ends (its input closes).
exec 3> >(mono stubs/GameServer/bin/Debug/net48/GameServer.exe --port "$PORT")
export GAME_SERVER_URL="http://127.0.0.1:$PORT/" GAME_RESOURCES_URL="http://127.0.0.1:$PORT/CleverKidResources/"
sleep 1
mono example/Player/bin/Debug/net48/Player.exe "${ARGS[@]}"
