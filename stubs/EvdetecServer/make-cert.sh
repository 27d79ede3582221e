#!/bin/bash
# Stand-in of the remote server's real TLS certificate: makes a test CA and a server certificate
# for IP 127.0.0.1 in certs/ (git-ignored), packs the server one in a PFX with 3DES encryption so
# Mono can read it, and trusts the CA for Mono with cert-sync --user. A quick no-op when all exist.
set -e
cd "$(dirname "$0")"
mkdir -p certs
cd certs

# The CA counts as trusted when cert-sync has put a file with its bytes in the Mono user store.
trusted() {
    local der
    der=$(openssl x509 -in ca.crt -outform DER | od -An -tx1 | tr -d ' \n')
    for f in "${XDG_CONFIG_HOME:-$HOME/.config}"/.mono/new-certs/Trust/*; do
        [ -f "$f" ] && [ "$(od -An -tx1 "$f" | tr -d ' \n')" = "$der" ] && return 0
    done
    return 1
}

if [ -f ca.crt ] && [ -f server.pfx ] && trusted; then
    exit 0
fi

if [ ! -f ca.crt ] || [ ! -f server.pfx ]; then
    rm -f ca.* server.*
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -sha256 -keyout ca.key -out ca.crt \
        -subj "/CN=Evdetec Test CA" \
        -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -sha256 -keyout server.key -out server.csr -subj "/CN=127.0.0.1" 2>/dev/null
    printf '%s\n' "basicConstraints=CA:FALSE" "keyUsage=critical,digitalSignature,keyEncipherment" \
        "extendedKeyUsage=serverAuth" "subjectAltName=IP:127.0.0.1" > server.ext
    openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -sha256 \
        -extfile server.ext -out server.crt 2>/dev/null
    openssl pkcs12 -export -in server.crt -inkey server.key -certfile ca.crt -out server.pfx -passout pass: \
        -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
fi

cert-sync --quiet --user ca.crt
