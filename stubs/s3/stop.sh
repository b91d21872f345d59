#!/usr/bin/env bash
# Stand-in for the game's Amazon S3 content store: stops the moto_server that start.sh PORT started.
pidfile="${TMPDIR:-/tmp}/bat-s3-${1:?usage: stop.sh PORT}.pid"
[ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null; rm -f "$pidfile"
