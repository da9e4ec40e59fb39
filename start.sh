#!/usr/bin/env bash
# Starts the login dialog under the current DISPLAY, with the SQL Server stand-in answering as
# .\SQLEXPRESS (SRVLOCAL's address) and the kernel32 stand-in beside Nexus.exe; "$@" goes to Nexus.exe.
set -e
cd "$(dirname "$0")"
bash build.sh >&2
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe 14333 SQLEXPRESS - sysadmin=NexusStandard1 ion=parola1 &
trap 'kill $!' EXIT
cd src/bin/Debug/net48
mono Nexus.exe "$@"
