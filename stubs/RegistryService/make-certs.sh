#!/usr/bin/env bash
# Certificates for the registry service stand-in: a local CA, the service's certificate for
# localhost and a user certificate with its private key. The CA is trusted for Mono, the user
# certificate goes into Mono's CurrentUser My store, and its thumbprint and the stand-in's address
# are saved in the settings registry key that CertificatesControl and WebConfig read.
# Usage: make-certs.sh [certs folder] [https port]
set -e
dir=${1:-$(cd "$(dirname "$0")" && pwd)/certs}
port=${2:-4433}
pass=support
mkdir -p "$dir"
cd "$dir"

if [ ! -f user.pfx ]; then
  # Each CA gets its own name: cert-sync drops a trusted CA of the same name without adding the new one.
  openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 3650 -subj "/CN=Support test CA $(date +%s%N)" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -keyout server.key -out server.csr -subj "/CN=localhost" 2>/dev/null
  printf "subjectAltName=DNS:localhost\nextendedKeyUsage=serverAuth\nbasicConstraints=CA:FALSE\n" > server.ext
  openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -out server.crt -days 825 -extfile server.ext 2>/dev/null
  openssl pkcs12 -export -out server.pfx -inkey server.key -in server.crt -passout pass:$pass
  openssl req -newkey rsa:2048 -nodes -keyout user.key -out user.csr -subj "/CN=Support test user" 2>/dev/null
  printf "extendedKeyUsage=clientAuth,emailProtection\nkeyUsage=digitalSignature,keyEncipherment,dataEncipherment\nbasicConstraints=CA:FALSE\n" > user.ext
  openssl x509 -req -in user.csr -CA ca.crt -CAkey ca.key -CAcreateserial -out user.crt -days 825 -extfile user.ext 2>/dev/null
  # Mono reads only the older PFX encryption.
  openssl pkcs12 -export -out user.pfx -inkey user.key -in user.crt -passout pass:$pass \
    -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
  # A certificate whose validity ended long ago, for the expiry check.
  : > index.txt
  printf "[ca]\ndefault_ca=local\n[local]\ndatabase=index.txt\nnew_certs_dir=.\nserial=ca.srl\ndefault_md=sha256\npolicy=any\n[any]\ncommonName=supplied\n" > ca.cnf
  openssl req -newkey rsa:2048 -nodes -keyout expired.key -out expired.csr -subj "/CN=Support expired user" 2>/dev/null
  openssl ca -batch -notext -config ca.cnf -cert ca.crt -keyfile ca.key -in expired.csr -out expired.crt \
    -startdate 20200101000000Z -enddate 20210101000000Z 2>/dev/null
fi

cert-sync --user ca.crt >/dev/null
thumbprint=$(openssl x509 -in user.crt -noout -fingerprint -sha1 | sed 's/.*=//; s/://g')
hash=$(openssl x509 -in user.crt -noout -fingerprint -sha256 | sed 's/.*=//; s/://g')
if ! certmgr -list -c My 2>/dev/null | grep -qi "$hash"; then
  certmgr -add -c -p "$pass" My user.pfx >/dev/null
fi
csharp -e "var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@\"software\\RalsaTro\\RequestMonitor\");
key.SetValue(\"UserCertificateThumbprint\", \"$thumbprint\");
key.SetValue(\"ServiceAddress\", \"https://localhost:$port/cxf/External\");"
echo "user certificate $thumbprint"
