#!/usr/bin/env bash
# Builds, starts stubs/servidor on 127.0.0.1 (port PUERTO, 8085 by default), runs escena reading
# standard input, and stops the server after.
set -e
cd "$(dirname "$0")/.."
PUERTO=${PUERTO:-8085}
dotnet build Scripts.slnx -v q -nologo >&2
mono stubs/servidor/bin/Debug/net48/servidor.exe "$PUERTO" >&2 &
trap 'kill $! 2>/dev/null' EXIT
sleep 1
mono escena/bin/Debug/net48/escena.exe "http://127.0.0.1:$PUERTO/"
