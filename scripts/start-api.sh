#!/usr/bin/env bash
# Starts the web API the README's way: the servers it uses (scripts/services.sh), then the API on
# http://127.0.0.1:5080 (the setting Urls), from its project folder so that Languages/ and
# wwwroot/ are found there. Stops with Ctrl+C.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
source "$ROOT/scripts/services.sh"
dotnet build "$ROOT/ZALMEZO.Web.Api/ZALMEZO.Web.Api.csproj" -c Release -v q -nologo
cd "$ROOT/ZALMEZO.Web.Api"
exec dotnet bin/Release/net10.0/ZALMEZO.Web.Api.dll "$@"
