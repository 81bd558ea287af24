#!/usr/bin/env bash
# Starts the example with what it needs from stubs/: builds it, makes the certificates and starts the
# registry service stand-in in the background when it is not running yet (its PID is printed).
# Usage: bash examples/run.sh monitor | send <documents folder> <archive.zip> <region> <type> <okato>
set -e
cd "$(dirname "$0")/.."
dotnet build examples/RequestMonitorExample -v q -nologo >/dev/null
if ! (exec 3<>/dev/tcp/127.0.0.1/4480) 2>/dev/null; then
  bash stubs/RegistryService/make-certs.sh
  dotnet build stubs/RegistryService -v q -nologo >/dev/null
  nohup dotnet stubs/RegistryService/bin/Debug/net10.0/RegistryService.dll stubs/RegistryService/certs 4433 4480 \
    "$HOME/.local/share/registry-service" > /tmp/registry-service.log 2>&1 &
  echo "registry service stand-in started, PID $!"
  for i in $(seq 1 60); do (exec 3<>/dev/tcp/127.0.0.1/4480) 2>/dev/null && break; sleep 1; done
fi
MONO_IOMAP=all xvfb-run -a mono examples/RequestMonitorExample/bin/Debug/net48/RequestMonitorExample.exe "$@"
