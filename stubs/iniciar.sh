#!/usr/bin/env bash
# Starts the launcher on this machine with the stand-ins: builds the launcher and the game's
# stand-in, lays a site folder with the stand-in as DorviRen.exe and two small data files, serves
# it with stubs/site.py and starts the launcher with DORVIREN_SITE on it. The site stops when the
# launcher closes. Needs an X display (DISPLAY).
#   bash stubs/iniciar.sh           the built launcher, which opens in install mode
#   bash stubs/iniciar.sh <folder>  the copy installed in <folder>, which opens in play mode
set -euo pipefail
raiz=$(cd "$(dirname "$0")/.." && pwd)
exe=${1:-$raiz/src/bin/Debug/net48}/DorviRen-S6.exe

dotnet build "$raiz/src" -nologo -v q
dotnet build "$raiz/stubs" -nologo -v q

site=$(mktemp -d)
mkdir -p "$site/Data"
cp "$raiz/stubs/bin/Debug/net48/DorviRen.exe" "$site/"
echo "mapa 1" > "$site/Data/Mapa1.att"
python3 -c "print('DorviRen S6' * 90000)" > "$site/Data/Texturas.bmd"

porta=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 "$raiz/stubs/site.py" "$site" "$porta" 2>/dev/null &
trap 'kill $! 2>/dev/null; rm -rf "$site"' EXIT
until python3 -c "import socket; socket.create_connection(('127.0.0.1', $porta))" 2>/dev/null; do sleep 0.2; done

DORVIREN_SITE=http://127.0.0.1:$porta mono "$exe"
