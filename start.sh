#!/usr/bin/env bash
# Starts the DbWebQ stand-in on 127.0.0.1 and the viewer on a sample document, as its web page would.
# Usage: ./start.sh [BLOB [BLOBTYPE [MaxNumSides]]] [Name=Value ...]   (default: 1001 2 3)
set -euo pipefail
cd "$(dirname "$0")"
dotnet build DbWebQ.slnx -nologo -v q >/dev/null
make -s -C stubs
stubs/printer.sh || echo "no CUPS printer: printing needs cups and printer-driver-cups-pdf" >&2
export MONO_IOMAP=all LD_LIBRARY_PATH=$PWD/stubs/lib PATH=$PWD/stubs/bin:$PATH
# The fax program is named in the registry, which mono keeps under ~/.mono/registry.
reg="$HOME/.mono/registry/CurrentUser/software/vb and vba program settings/dbclient/general"
if [ ! -f "$reg/values.xml" ]; then
  mkdir -p "$reg"
  printf '<values>\n<value name="fax_executable_path"\ntype="string">%s</value>\n</values>\n' "$PWD/stubs/bin/dbfax" > "$reg/values.xml"
fi
port=${DBWEBQ_PORT:-8088}
data=${DBWEBQ_DATA:-stubs/DbWebQServer/data}
blob=${1:-1001}; type=${2:-2}; sides=${3:-3}; shift $(( $# < 3 ? $# : 3 ))
mono stubs/DbWebQServer/bin/Debug/DbWebQServer.exe "$data" "$port" &
server=$!
trap 'kill $server' EXIT
sleep 1
host=http://127.0.0.1:$port
mono examples/ViewerHost/bin/Debug/ViewerHost.exe DbWebQHostURL=$host DbWebQURL=/dbwebq \
  SIDValue=0123456789demo DocIdValue=INVOICES BLOBValue=$blob BLOBTypeValue=$type MaxNumSides=$sides \
  PermsFileName=$host/perms.txt TagsFileName=$host/blobs/$blob.tags LinksFileName=$host/blobs/$blob.links "$@"
