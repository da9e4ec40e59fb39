#!/usr/bin/env bash
# Builds the program, the SQL Server stand-in, the tests and the kernel32 stand-in beside them.
set -e
cd "$(dirname "$0")"
dotnet build tests -nologo -v q
for dir in src tests; do
    gcc -shared -fPIC -O2 -o $dir/bin/Debug/net48/libkernel32.so stubs/kernel32/kernel32.c
done
