#!/usr/bin/env bash
# The README's test command: installs and starts what the tests need, builds the solution and runs
# every test on a clean checkout, then runs 007's example under Mono (it fails on a wrong result).
set -euo pipefail
cd "$(dirname "$0")/.."
source scripts/services.sh
# faketime sets the Windows service's clock in its schedule test.
command -v faketime >/dev/null || DEBIAN_FRONTEND=noninteractive apt-get install -y -qq faketime >/dev/null
command -v mono >/dev/null || DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-runtime libmono-system-runtime-serialization4.0-cil \
    libmono-system-xml-linq4.0-cil libmono-system-data4.0-cil libmono-microsoft-csharp4.0-cil libmono-system-numerics4.0-cil \
    libmono-system-componentmodel-dataannotations4.0-cil >/dev/null
dotnet test Backend.sln "$@"
echo "007 ZENRILIO's Windows jobs under Mono:"
dotnet build ZENRILIO/example -v q -nologo > /dev/null
mono ZENRILIO/example/bin/Debug/net48/ZENRILIO.Example.exe
