#!/usr/bin/env bash
# Installs (apt-get) what is missing and starts the servers the program and its tests use, each on
# a loopback port, with their data under .run/ (a fresh folder is made if missing):
#   PostgreSQL  127.0.0.1:${PGPORT:-55432}, user postgres (trust), database zalmezo, data in /tmp
#   SMTP        127.0.0.1:${SMTPPORT:-2525} (aiosmtpd), every mail it gets saved in /tmp/zalmezo-mail-2525 (a maildir)
#   Licence     127.0.0.1:${LICENSEPORT:-5081} (stubs/LicenseServer, refuses every request)
#   SMS         127.0.0.1:${SMSPORT:-5082} (stubs/SmsGateway), every message it gets recorded in /tmp/zalmezo-sms-5082.jsonl
#   Directory   127.0.0.1:389 (slapd, the Active Directory stand-in of stubs/Directory), data in .run/ldap
# Sourcing it exports the settings that point the programs at them, and their encryption key.
# Running it again reuses servers that are still up.
set -euo pipefail
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
RUN="$ROOT/.run"
mkdir -p "$RUN"
export PGPORT="${PGPORT:-55432}"
export SMTPPORT="${SMTPPORT:-2525}"
export LICENSEPORT="${LICENSEPORT:-5081}"
export SMSPORT="${SMSPORT:-5082}"
# The key of the programs' encrypted settings (stored passwords); the seed's domain password is
# encrypted with this default. Give each installation its own.
export ZALMEZO_ENCRYPTION_KEY="${ZALMEZO_ENCRYPTION_KEY:-e5fc97b1-5249-424c-86e6-f3829784083c}"
listening() { (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

need=()
ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1 || need+=(postgresql)
# System.Drawing (the captcha) on Linux: libgdiplus and a font.
ls /usr/lib/libgdiplus.so* /usr/lib/*/libgdiplus.so* >/dev/null 2>&1 || need+=(libgdiplus)
[ -d /usr/share/fonts/truetype/dejavu ] || need+=(fonts-dejavu-core)
/usr/bin/python3 -c "import aiosmtpd" 2>/dev/null || need+=(python3-aiosmtpd)
[ -x /usr/sbin/slapd ] || need+=(slapd ldap-utils)
if [ ${#need[@]} -gt 0 ]; then
    # The packages' own services are not started (slapd's default instance especially).
    [ -e /usr/sbin/policy-rc.d ] || printf '#!/bin/sh\nexit 101\n' > /usr/sbin/policy-rc.d && chmod +x /usr/sbin/policy-rc.d
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

# PostgreSQL: a private cluster owned by the postgres user (the server refuses to run as root), kept
# under /tmp so that user can reach it wherever the checkout lies.
PGBIN="$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)"
PGDATA="/tmp/zalmezo-pg-$PGPORT"
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
if [ ! -s "$PGDATA/PG_VERSION" ]; then
    mkdir -p "$PGDATA"; [ "$(id -u)" = 0 ] && chown postgres: "$PGDATA"
    as_pg "$PGBIN/initdb" -D "$PGDATA" -U postgres -A trust >/dev/null
fi
if ! as_pg "$PGBIN/pg_ctl" -D "$PGDATA" status >/dev/null 2>&1; then
    as_pg "$PGBIN/pg_ctl" -D "$PGDATA" -l "$PGDATA/server.log" -w \
        -o "-c listen_addresses=127.0.0.1 -c port=$PGPORT -c unix_socket_directories=$PGDATA" start >/dev/null
fi
psql -h 127.0.0.1 -p "$PGPORT" -U postgres -tAc "SELECT 1 FROM pg_database WHERE datname='zalmezo'" | grep -q 1 \
    || psql -h 127.0.0.1 -p "$PGPORT" -U postgres -qc "CREATE DATABASE zalmezo"
export ConnectionStrings__DbConnectionString="Host=127.0.0.1;Port=$PGPORT;Username=postgres;Database=zalmezo"

# SMTP: Debian's aiosmtpd, keeping each mail it receives as a file in a maildir under /tmp.
export ZALMEZO_MAIL_DIR="/tmp/zalmezo-mail-$SMTPPORT"
if ! listening "$SMTPPORT"; then
    mkdir -p "$ZALMEZO_MAIL_DIR/tmp" "$ZALMEZO_MAIL_DIR/new" "$ZALMEZO_MAIL_DIR/cur"
    nohup /usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$SMTPPORT" -c aiosmtpd.handlers.Mailbox "$ZALMEZO_MAIL_DIR" > "$ZALMEZO_MAIL_DIR.log" 2>&1 &
    for _ in $(seq 50); do listening "$SMTPPORT" && break; sleep 0.1; done
fi

# Directory: slapd with the AD-like schema and data of stubs/Directory, loaded afresh on each start.
if ! listening 389; then
    rm -rf "$RUN/ldap"
    python3 "$ROOT/stubs/Directory/make-directory.py" "$RUN/ldap"
    /usr/sbin/slapadd -q -f "$RUN/ldap/slapd.conf" -l "$RUN/ldap/data.ldif"
    /usr/sbin/slapd -f "$RUN/ldap/slapd.conf" -h "ldap://127.0.0.1:389/"
    for _ in $(seq 50); do listening 389 && break; sleep 0.1; done
fi

# Licence server stand-in: refuses every request.
if ! listening "$LICENSEPORT"; then
    nohup /usr/bin/python3 "$ROOT/stubs/LicenseServer/license_server.py" "$LICENSEPORT" > /dev/null 2>&1 &
    for _ in $(seq 50); do listening "$LICENSEPORT" && break; sleep 0.1; done
fi
export LicenseServer__Address="http://127.0.0.1:$LICENSEPORT/"

# SMS gateway stand-in: records every message it is sent.
export ZALMEZO_SMS_LOG="/tmp/zalmezo-sms-$SMSPORT.jsonl"
if ! listening "$SMSPORT"; then
    nohup /usr/bin/python3 "$ROOT/stubs/SmsGateway/sms_gateway.py" "$SMSPORT" "$ZALMEZO_SMS_LOG" > /dev/null 2>&1 &
    for _ in $(seq 50); do listening "$SMSPORT" && break; sleep 0.1; done
fi
