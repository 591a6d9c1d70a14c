#!/bin/bash
# Builds PrtScr and its tests, starts what the tests need (Xvfb with openbox and trayer, an FTP
# server on 127.0.0.1), runs them with nunit-console and stops it all after.
set -u
cd "$(dirname "$0")/.."
xbuild /nologo /verbosity:quiet tests/PrtScr.Tests.csproj || exit 1
work=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait 2>/dev/null; rm -rf "$work"' EXIT
export DISPLAY=:77 HOME="$work/home" FTP_DIR="$work/ftp" FTP_ADDRESS=127.0.0.1:2121 FTP_USER=prtscr FTP_PASSWORD=secret
mkdir -p "$HOME" "$FTP_DIR"
Xvfb "$DISPLAY" -screen 0 1024x768x24 -nolisten tcp >"$work/xvfb.log" 2>&1 &
sleep 2
openbox >"$work/openbox.log" 2>&1 &
trayer --edge top --align right --widthtype request --height 24 >"$work/trayer.log" 2>&1 &
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -u "$FTP_USER" -P "$FTP_PASSWORD" -w -d "$FTP_DIR" >"$work/ftp.log" 2>&1 &
sleep 2
kill -0 $! || { cat "$work/ftp.log"; echo "the FTP server did not start"; exit 1; }
timeout 900 nunit-console -nologo -noshadow -domain=None tests/bin/Debug/PrtScr.Tests.dll -xml="$work/result.xml" "$@"
