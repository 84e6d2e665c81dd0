#!/bin/bash
# The README's start command: sets the local stand-ins going (serve.sh), lays the game folder
# run/game on first use (the built patcher, its libraries, the settings table for this machine
# and a file that the server's delete list names), then starts DoPatch.exe there under Mono on
# Xvfb's display :99. Arguments go to DoPatch.exe: [param] [configFile] [threadNum].
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/stubs/serve.sh"
game=$root/run/game
if [ ! -d "$game" ]; then
    mkdir -p "$game"
    cp "$root"/src/bin/Debug/net48/*.dll "$root"/src/bin/Debug/net48/DoPatch.exe* "$game/"
    cp "$root/run/served/Data/Config.csvZ" "$game/"
    echo "left from an older version" > "$game/old_file.txt"
fi
cd "$game"
DISPLAY=${DISPLAY:-:99} MONO_IOMAP=all exec mono DoPatch.exe "$@"
