#!/bin/bash
# Stand-in of the remote server's real TLS certificate: makes a test CA and a server certificate
# for IP 127.0.0.1 in certs/ (git-ignored), packs the server one in a PFX with 3DES encryption so
# Mono can read it, and trusts the CA for Mono with cert-sync --user. A quick no-op when all exist.
set -e
cd "$(dirname "$0")"
mkdir -p certs
cd certs
store="${XDG_CONFIG_HOME:-$HOME/.config}/.mono/new-certs/Trust"

der() {
    openssl x509 -in "$1" -outform DER 2>/dev/null | od -An -tx1 | tr -d ' \n'
}

# The CA counts as trusted when a certificate in Mono's user store is byte for byte the CA.
trusted() {
    local mine f
    mine=$(der ca.crt)
    for f in "$store"/*; do
        [ -f "$f" ] && [ "$(der "$f")" = "$mine" ] && return 0
    done
    return 1
}

if [ -f ca.crt ] && [ -f server.pfx ] && trusted; then
    exit 0
fi

if [ ! -f ca.crt ] || [ ! -f server.pfx ]; then
    rm -f ca.* server.*
    # A name of its own per CA: the store files are named by subject hash.
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -sha256 -keyout ca.key -out ca.crt \
        -subj "/CN=Evdetec Test CA $(openssl rand -hex 4)" \
        -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -sha256 -keyout server.key -out server.csr -subj "/CN=127.0.0.1" 2>/dev/null
    printf '%s\n' "basicConstraints=CA:FALSE" "keyUsage=critical,digitalSignature,keyEncipherment" \
        "extendedKeyUsage=serverAuth" "subjectAltName=IP:127.0.0.1" > server.ext
    openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -sha256 \
        -extfile server.ext -out server.crt 2>/dev/null
    openssl pkcs12 -export -in server.crt -inkey server.key -certfile ca.crt -out server.pfx -passout pass: \
        -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
fi

# cert-sync makes the user store hold exactly the list it is given, so the list keeps what the
# store already trusts and adds the CA.
: > trust.pem
for f in "$store"/*; do
    [ -f "$f" ] && openssl x509 -in "$f" >> trust.pem 2>/dev/null || true
done
cat ca.crt >> trust.pem
cert-sync --quiet --user trust.pem
rm -f trust.pem
