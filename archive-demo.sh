#!/usr/bin/env bash
# Runs examples/ArchiveDemo against the archive client stand-in on a fresh copy of the sample store.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build DbWebQ.slnx -nologo -v q >/dev/null
make -s -C stubs
export MONO_IOMAP=all LD_LIBRARY_PATH=$PWD/stubs/lib
export DBCSARCHIVE_STORE=$(mktemp -d)
cp -r stubs/dbcsarchive/store/. "$DBCSARCHIVE_STORE"
mono examples/ArchiveDemo/bin/Debug/ArchiveDemo.exe "$DBCSARCHIVE_STORE/samples"
echo "Store: $DBCSARCHIVE_STORE"
