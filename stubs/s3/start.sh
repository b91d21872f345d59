#!/usr/bin/env bash
# Stand-in for the game's Amazon S3 content store: moto's server on 127.0.0.1:PORT, seeded from Assets/Resources.
# Usage: stubs/s3/start.sh PORT   (stop it with stubs/s3/stop.sh PORT)
set -euo pipefail
port=${1:?usage: start.sh PORT}
here=$(cd "$(dirname "$0")" && pwd)
python3 -m moto.server -H 127.0.0.1 -p "$port" >"${TMPDIR:-/tmp}/bat-s3-$port.log" 2>&1 &
echo $! >"${TMPDIR:-/tmp}/bat-s3-$port.pid"
python3 "$here/seed.py" "http://127.0.0.1:$port" "$here/../../Assets/Resources"
