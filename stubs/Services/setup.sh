#!/bin/sh
# Setup for the stand-in services (run as root; safe to run twice): a CA and a server certificate for the services'
# hosts in .certs/, the CA trusted system-wide (and so by Mono, through ca-certificates-mono), and the hosts mapped
# to 127.0.0.1 in /etc/hosts.
set -e
root=$(cd "$(dirname "$0")/../.." && pwd)
certs="$root/.certs"
hosts="auth.platform.example warden.platform.example citadel.platform.example api.meetings.example outlookweb.webconf.example"
mkdir -p "$certs"
cd "$certs"
if [ ! -f server.crt ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Quabenor stand-in CA" -keyout ca.key -out ca.crt 2>/dev/null
  san=$(for h in $hosts; do printf 'DNS:%s,' "$h"; done)
  openssl req -newkey rsa:2048 -nodes -subj "/CN=quabenor-services" -keyout server.key -out server.csr 2>/dev/null
  printf 'subjectAltName=%s\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n' "${san%,}" > server.ext
  openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -extfile server.ext -out server.crt 2>/dev/null
fi
if ! cmp -s ca.crt /usr/local/share/ca-certificates/quabenor-standin-ca.crt; then
  cp ca.crt /usr/local/share/ca-certificates/quabenor-standin-ca.crt
  update-ca-certificates >/dev/null 2>&1
  command -v cert-sync >/dev/null && cert-sync --quiet /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1 || true
fi
for h in $hosts; do
  grep -q "^127.0.0.1 $h\$" /etc/hosts || echo "127.0.0.1 $h" >> /etc/hosts
done
