#!/usr/bin/env bash
# Makes the demo A1 certificate (CN=ManagerNFSe Demo) and puts it, with its private key, in mono's
# CurrentUser "My" store, unless it is there already.
set -e
nome="ManagerNFSe Demo"
if certmgr -list -c My 2>/dev/null | grep -q "$nome"; then exit 0; fi
dir=$(mktemp -d)
openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=$nome/O=ManagerNFSe" \
  -keyout "$dir/key.pem" -out "$dir/cert.pem" 2>/dev/null
openssl pkcs12 -export -in "$dir/cert.pem" -inkey "$dir/key.pem" -out "$dir/a1.pfx" -passout pass:demo \
  -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
certmgr -add -c -p demo My "$dir/a1.pfx" >/dev/null
rm -rf "$dir"
