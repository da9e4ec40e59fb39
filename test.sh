#!/usr/bin/env bash
# Builds everything and runs all tests under Xvfb.
set -e
cd "$(dirname "$0")"
bash build.sh
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Nexus.Tests.dll -noshadow
