#!/bin/bash
# Two players on this machine: host/server.txt and host/client.txt (or the two files given) run as two host
# processes, users Anna and Bob with one lobby folder, each on its own empty copy of Assets/Resources.
# A line "#sync NAME" in both files is a meeting point: a player goes on past it only when both have done
# every line before it (their frames stop meanwhile, as a process waiting for input does); a player that
# waits there 120 s ends its input, and so ends. Each screen is printed at the end, the server's first;
# the logs stay in the folder printed last. (The files must not hold a line "wait 0": it marks the points.)
cd "$(dirname "$0")/.." || exit 1
dotnet build host -v q -nologo > /dev/null || exit 1
out=$(mktemp -d "${TMPDIR:-/tmp}/two-players.XXXXXX")
mkdir -p "$out/lobbies"

play() # NAME OTHER FILE ID
{
    mkdir -p "$out/$1/Resources" && cp -r Assets/Resources/. "$out/$1/Resources/"
    local done=0
    while IFS= read -r line; do
        case "$line" in
            "#sync "*)
                echo "wait 0"; done=$((done + 1)); SECONDS=0
                until [ "$(grep -c '^> wait 0$' "$out/$1.out")" -ge $done ] && touch "$out/$1.${line#\#sync }" && [ -e "$out/$2.${line#\#sync }" ]; do
                    [ $SECONDS -lt 120 ] || { echo "$1 waited 120 s at $line" >&2; return; }
                    sleep 0.1
                done ;;
            *) printf '%s\n' "$line" ;;
        esac
    done < "$3" | UNITY_DATA_PATH="$out/$1" STEAM_USER_ID=$4 STEAM_USER_NAME=$1 STEAM_LOBBY_DIR="$out/lobbies" \
        dotnet host/bin/Debug/net10.0/Host.dll > "$out/$1.out" 2> "$out/$1.err"
}

touch "$out/Anna.out" "$out/Bob.out"
play Anna Bob "${1:-host/server.txt}" 76561197960265729 &
play Bob Anna "${2:-host/client.txt}" 76561197960265730 &
wait
for player in Anna Bob; do echo "==== $player"; cat "$out/$player.out"; done
echo "(logs: $out/Anna.err, $out/Bob.err)"
