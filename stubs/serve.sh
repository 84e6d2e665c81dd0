#!/bin/bash
# Sets going, on 127.0.0.1, the stand-ins for the hosts DoPatch talks to, and leaves them running:
# builds DoPatch and the stubs, makes the patch server's folder run/served from stubs/content
# (ContentMaker), then starts the patch server (python3 -m http.server, port 18080), the log FTP
# server (pyftpdlib, port 18021, account patchlog/patchlog, into run/ftp), the event-log receiver
# (port 18090, into run/events.log) and Xvfb on :99. These match src/Config.csv.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run=$root/run
export MONO_IOMAP=all
for project in src/DoPatch.csproj stubs/GameStandIn/GameStandIn.csproj stubs/ContentMaker/ContentMaker.csproj; do
    dotnet build -v q -nologo "$root/$project" > "$run.build.log" 2>&1 || { cat "$run.build.log"; exit 1; }
done
bin=$root/src/bin/Debug/net48
standin=$root/stubs/GameStandIn/bin/Debug/net48/GameStandIn.exe

rm -rf "$run/content" "$run/served"
mkdir -p "$run/ftp"
cp -r "$root/stubs/content" "$run/content"
cp "$root/src/Config.csv" "$run/content/patch/"
cp "$standin" "$run/content/patch/Update_adv.exe"
cp "$standin" "$run/content/game/DO.exe"
mkdir -p "$run/content/game/unity"
cp "$standin" "$run/content/game/unity/wedo.exe"
# The served patcher stands for a newer build of the one the game folder starts with.
cp "$bin/DoPatch.exe" "$run/content/patch/DoPatch.exe"
echo "newer build" >> "$run/content/patch/DoPatch.exe"
mono "$root/stubs/ContentMaker/bin/Debug/net48/ContentMaker.exe" "$run/content" "$run/served"

listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
start() {
    local port=$1; shift
    listening "$port" || { setsid nohup "$@" > /dev/null 2>&1 & }
    for _ in $(seq 50); do listening "$port" && return; sleep 0.1; done
    echo "port $port did not open: $*" >&2; exit 1
}
start 18080 /usr/bin/python3 -m http.server --bind 127.0.0.1 --directory "$run/served" 18080
start 18021 /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 18021 -u patchlog -P patchlog -d "$run/ftp" -w
start 18090 /usr/bin/python3 "$root/stubs/eventlog_receiver.py" 18090 "$run/events.log"
if ! pgrep -x Xvfb > /dev/null; then
    setsid nohup Xvfb :99 -screen 0 1280x800x24 > /dev/null 2>&1 &
    sleep 1
fi
