#!/usr/bin/env bash
# The domain controller of the Active Directory tests: Debian's slapd on loopback with the test domain zvit.test
# (LDAP 127.0.0.1:10389, LDAPS 127.0.0.1:10636 with a certificate of a test CA that Mono trusts). The directory also
# holds dc=closed,dc=test, which anonymous users may see but not search, and a second instance on 10390 refuses
# anonymous binds. zvit.test, closed.test and other.test resolve to this machine through /etc/hosts.
# Idempotent: a machine that is set up only gets the instances started when they are not running.
set -euo pipefail
D=/var/lib/zvit-ldap
export DEBIAN_FRONTEND=noninteractive
if ! command -v slapd >/dev/null || ! command -v ldapsearch >/dev/null; then
    debconf-set-selections <<EOF
slapd slapd/no_configuration boolean false
slapd slapd/domain string zvit.test
slapd shared/organization string Zvit Test
slapd slapd/password1 password secret
slapd slapd/password2 password secret
slapd slapd/purge_database boolean true
slapd slapd/move_old_database boolean true
EOF
    apt-get update -qq
    apt-get install -y -qq slapd ldap-utils openssl >/dev/null
    # Debian's own instance (where the machine starts services) is not the one the tests use
    invoke-rc.d slapd stop >/dev/null 2>&1 || true
fi
for h in zvit.test closed.test other.test; do
    grep -q "[[:space:]]$h\$" /etc/hosts || echo "127.0.0.1 $h" >> /etc/hosts
done
if [ ! -f $D/configured ]; then
    mkdir -p $D/closed $D/noanon
    cd $D
    openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 3650 -subj "/CN=Zvit Test CA" 2>/dev/null
    openssl req -x509 -newkey rsa:2048 -nodes -keyout server.key -out server.crt -days 3650 -subj "/CN=zvit.test" \
        -CA ca.crt -CAkey ca.key -addext "subjectAltName=DNS:zvit.test" -addext "extendedKeyUsage=serverAuth" 2>/dev/null
    cert-sync ca.crt >/dev/null
    slapmodify -n0 -F /etc/ldap/slapd.d <<EOF
dn: cn=config
changetype: modify
replace: olcTLSCertificateFile
olcTLSCertificateFile: $D/server.crt
-
replace: olcTLSCertificateKeyFile
olcTLSCertificateKeyFile: $D/server.key
EOF
    cat > noanon.conf <<EOF
include /etc/ldap/schema/core.schema
pidfile $D/noanon.pid
modulepath /usr/lib/ldap
moduleload back_mdb
disallow bind_anon
database mdb
directory $D/noanon
suffix dc=zvit,dc=test
EOF
    chown -R openldap:openldap /etc/ldap/slapd.d /var/lib/ldap $D
fi
mkdir -p /var/run/slapd && chown openldap:openldap /var/run/slapd
(exec 3<>/dev/tcp/127.0.0.1/10389) 2>/dev/null ||
    slapd -h "ldap://127.0.0.1:10389/ ldaps://127.0.0.1:10636/ ldapi:///" -u openldap -g openldap -F /etc/ldap/slapd.d
(exec 3<>/dev/tcp/127.0.0.1/10390) 2>/dev/null ||
    slapd -h "ldap://127.0.0.1:10390/" -u openldap -g openldap -f $D/noanon.conf
if [ ! -f $D/configured ]; then
    ldapadd -Q -Y EXTERNAL -H ldapi:/// >/dev/null <<EOF
dn: olcDatabase={2}mdb,cn=config
objectClass: olcDatabaseConfig
objectClass: olcMdbConfig
olcDatabase: {2}mdb
olcDbDirectory: $D/closed
olcSuffix: dc=closed,dc=test
olcRootDN: cn=admin,dc=closed,dc=test
olcRootPW: secret
olcAccess: {0}to * by * disclose
EOF
    ldapadd -x -H ldapi:/// -D cn=admin,dc=closed,dc=test -w secret >/dev/null <<EOF
dn: dc=closed,dc=test
objectClass: dcObject
objectClass: organization
o: Closed
dc: closed
EOF
    ldapadd -x -H ldapi:/// -D cn=admin,dc=zvit,dc=test -w secret >/dev/null <<EOF
dn: uid=tester,dc=zvit,dc=test
objectClass: inetOrgPerson
uid: tester
cn: Tester
sn: Tester
userPassword: $(slappasswd -s Tester-1)
EOF
    touch $D/configured
fi
