#!/usr/bin/env python3
"""Stand-in for an Active Directory domain controller: writes the slapd configuration and the
directory's data (LDIF) for Debian's slapd into the folder given, for scripts/services.sh.

The domain corp.example (NetBIOS CORP) at dc=corp,dc=example, with OUs Staff and IT, the users
below with their passwords, mobile numbers, mail, objectGUID/objectSid/tokenGroups and group
memberships, two groups, and ActiveSync devices under users with the msExch device attributes.
GUIDs are fixed (uuid5 of the entry's name), so tries and tests can name them."""
import base64, os, struct, sys, uuid

BASE = "dc=corp,dc=example"
DOMAIN_SID = (1111111111, 2222222222, 3333333333)
NS = uuid.UUID("5b7e2c1a-0d3f-4e8b-9a61-3c2f1e0d9b8a")
HERE = os.path.dirname(os.path.abspath(__file__))
USERS = [  # sAMAccountName, cn, OU, password, mobile, RID, groups
    ("svc-zalmezo", "ZALMEZO Service", "IT", "Svc-Pass1", None, 1101, []),
    ("ayse", "Ayse Yilmaz", "Staff", "Ayse-Pass1", "+90 532 123 45 67", 1105, ["Report Readers"]),
    ("mehmet", "Mehmet Kaya", "IT", "Mehmet-Pass1", "05321112233", 1106, ["Mobile Admins"]),
    ("deniz", "Demir, Deniz", "Staff", "Deniz-Pass1", None, 1107, []),  # a "Last, First" name: its DN holds "\,"
]
GROUPS = [("Mobile Admins", "IT", 1201), ("Report Readers", "Staff", 1202)]
DEVICES = [  # owner, device id, model, type, OS, state, reason, first sync
    ("ayse", "IPHONE1", "iPhone 15", "iPhone", "iOS 17.1", 1, 2, "20250110090000.0Z"),
    ("ayse", "PIXEL1", "Pixel 8", "Android", "Android 14", 2, 2, "20250301090000.0Z"),
    ("mehmet", "IPAD1", "iPad Air", "iPad", "iPadOS 17", 3, 1, "20261120090000.0Z"),
    ("deniz", "GALAXY1", "Galaxy S24", "Android", "Android 14", 1, 2, "20250601090000.0Z"),
]


def guid(name):
    return uuid.uuid5(NS, name)


def sid(rid=None):
    subs = list(DOMAIN_SID) + ([rid] if rid is not None else [])
    return bytes([1, len(subs) + 1, 0, 0, 0, 0, 0, 5]) + struct.pack("<I", 21) + b"".join(struct.pack("<I", s) for s in subs)


def b64(data):
    return base64.b64encode(data).decode()


def entry(dn, classes, **attributes):
    lines = [f"dn: {dn}"] + [f"objectClass: {c}" for c in classes]
    attributes.setdefault("distinguishedName", dn)
    for name, values in attributes.items():
        for value in values if isinstance(values, list) else [values]:
            if isinstance(value, bytes):
                lines.append(f"{name}:: {b64(value)}")
            else:
                lines.append(f"{name}: {value}")
    return "\n".join(lines) + "\n"


def ldif():
    out = [entry(BASE, ["top", "domain", "adLikeObject"], dc="corp", objectGUID=guid(BASE).bytes_le, objectSid=sid(),
                 objectCategory="CN=Domain-DNS,CN=Schema,CN=Configuration," + BASE)]
    configuration = "cn=Configuration," + BASE
    partitions = "cn=Partitions," + configuration
    out.append(entry(configuration, ["top", "container"], cn="Configuration"))
    out.append(entry(partitions, ["top", "container"], cn="Partitions"))
    out.append(entry("cn=CORP," + partitions, ["top", "crossRef"], cn="CORP", nCName=BASE, nETBIOSName="CORP",
                     objectCategory=["CN=Cross-Ref,CN=Schema,CN=Configuration," + BASE, "crossRef"]))
    for ou in ("Staff", "IT"):
        dn = f"ou={ou},{BASE}"
        out.append(entry(dn, ["top", "organizationalUnit", "adLikeObject"], ou=ou, objectGUID=guid(dn).bytes_le,
                         objectCategory=["CN=Organizational-Unit,CN=Schema,CN=Configuration," + BASE, "organizationalUnit"]))
    group_dn = {name: f"cn={name},ou={ou},{BASE}" for name, ou, _ in GROUPS}
    user_dn = {sam: user_dn_of(sam) for sam, *_ in USERS}
    for name, ou, rid in GROUPS:
        members = [user_dn[u[0]] for u in USERS if name in u[6]]
        out.append(entry(group_dn[name], ["top", "group"], cn=name, sAMAccountName=name, displayName=name, member=members,
                         objectGUID=guid(group_dn[name]).bytes_le, objectSid=sid(rid), groupType=-2147483646,
                         mail=name.lower().replace(" ", "-") + "@corp.example",
                         objectCategory=["CN=Group,CN=Schema,CN=Configuration," + BASE, "group"]))
    for sam, cn, ou, password, mobile, rid, groups in USERS:
        attributes = dict(cn=cn, sn=cn.split()[-1], givenName=cn.split()[0], displayName=cn, sAMAccountName=sam,
                          userPrincipalName=f"{sam}@corp.example", mail=f"{sam}@corp.example", userPassword=password,
                          objectGUID=guid(user_dn[sam]).bytes_le, objectSid=sid(rid), department=ou,
                          tokenGroups=[sid(r) for g, _, r in GROUPS if g in groups], memberOf=[group_dn[g] for g in groups],
                          whenCreated="20240102030405.0Z", whenChanged="20240102030405.0Z",
                          msExchMobileAllowedDeviceIDs=[d[1] for d in DEVICES if d[0] == sam and d[5] == 1],
                          msExchMobileBlockedDeviceIDs=[d[1] for d in DEVICES if d[0] == sam and d[5] == 2],
                          objectCategory=["CN=Person,CN=Schema,CN=Configuration," + BASE, "person"])
        if mobile:
            attributes["mobile"] = mobile
        out.append(entry(user_dn[sam], ["top", "person", "organizationalPerson", "user"], **attributes))
        owned = [d for d in DEVICES if d[0] == sam]
        if owned:
            container = "cn=ExchangeActiveSyncDevices," + user_dn[sam]
            out.append(entry(container, ["top", "msExchActiveSyncDevices"], cn="ExchangeActiveSyncDevices",
                             objectGUID=guid(container).bytes_le, objectCategory="CN=ms-Exch-Active-Sync-Devices,CN=Schema,CN=Configuration," + BASE))
            for _, device_id, model, kind, os_name, state, reason, first in owned:
                dn = f"cn={kind}§{device_id},{container}"
                out.append(entry(dn, ["top", "msExchActiveSyncDevice"], cn=f"{kind}§{device_id}", objectGUID=guid(dn).bytes_le,
                                 msExchDeviceID=device_id, msExchDeviceModel=model, msExchDeviceFriendlyName=f"{cn.split()[0].rstrip(',')}'s {model}",
                                 msExchDeviceOS=os_name, msExchDeviceType=kind, msExchDeviceAccessState=state,
                                 msExchDeviceAccessStateReason=reason, msExchFirstSyncTime=first, msExchUserDisplayName=f"corp.example/{ou}/{cn}",
                                 whenCreated=first, whenChanged=first,
                                 objectCategory="CN=ms-Exch-Active-Sync-Device,CN=Schema,CN=Configuration," + BASE))
    return "\n".join(out)


def config(folder):
    service = user_dn_of("svc-zalmezo")
    return f"""include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include {HERE}/adlike.schema
rootDSE {folder}/rootdse.ldif
defaultsearchbase "{BASE}"
pidfile {folder}/slapd.pid
modulepath /usr/lib/ldap
moduleload back_mdb
moduleload rwm
access to dn.base="" by * read
access to dn.base="cn=Subschema" by * read
database mdb
maxsize 104857600
suffix "{BASE}"
rootdn "cn=admin,{BASE}"
rootpw secret
directory {folder}/db
index objectClass eq
index sAMAccountName,userPrincipalName,cn,mail eq,sub
index objectGUID,objectSid eq
access to attrs=userPassword by anonymous auth by self =w by * none
access to attrs=objectGUID,objectSid,tokenGroups,memberOf,distinguishedName,entryDN,sAMAccountName,objectCategory,objectClass by users read by anonymous read
access to * by dn.exact="{service}" write by self write by users read by anonymous read
overlay rwm
rwm-map attribute distinguishedName entryDN
"""


def user_dn_of(sam):
    return next(f"cn={cn.replace(',', chr(92) + ',')},ou={ou},{BASE}" for s, cn, ou, *_ in USERS if s == sam)


if __name__ == "__main__":
    folder = os.path.abspath(sys.argv[1])
    os.makedirs(os.path.join(folder, "db"), exist_ok=True)
    with open(os.path.join(folder, "slapd.conf"), "w") as f:
        f.write(config(folder))
    with open(os.path.join(folder, "rootdse.ldif"), "w") as f:
        f.write(f"dn:\ndefaultNamingContext: {BASE}\ndnsHostName: 127.0.0.1\n")
    with open(os.path.join(folder, "data.ldif"), "w", encoding="utf-8") as f:
        f.write(ldif())
