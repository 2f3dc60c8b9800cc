#!/usr/bin/env bash
# Stand-in for the TorraNor service, which is a host program and is not rebuilt: creates the state
# database where the client reads it (CommonApplicationData + \torranor.com\sysstate, which under
# Mono is the file named 'share\torranor.com\sysstate' in /usr) from schema.sql, then runs the SQL
# of the data file given (the rows to load, or updates to them). It makes up no rows itself.
set -e
if [ $# -ne 1 ]; then
  echo "usage: $0 DATAFILE.sql" >&2
  exit 2
fi
db='/usr/share\torranor.com\sysstate'
sqlite3 "$db" < "$(dirname "$0")/schema.sql"
sqlite3 "$db" < "$1"
echo "loaded $1 into $db"
