#!/usr/bin/env bash
# Stand-in for the maker's CAN library update server: serves this folder's files over HTTP on
# 127.0.0.1:8000, where the shipped App.config points the program. CANLibTimeStamp.xml says a newer
# library is out; CANLib.xml is that library, unsigned, so the program fetches it and refuses it.
cd "$(dirname "$0")" && exec python3 -m http.server 8000 --bind 127.0.0.1
