#!/usr/bin/env bash
# Starts the Windows service the README's way: the Exchange server stand-in's store (the setting
# ZALMEZO_EXCHANGE_STORE; .run/exchange-store.json, copied from the sample on first start), then
# the service, which opens the pipe the API talks to and records itself as running for the API.
# Stops on SIGTERM or Ctrl+C.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
mkdir -p "$ROOT/.run"
export ZALMEZO_ENCRYPTION_KEY="${ZALMEZO_ENCRYPTION_KEY:-e5fc97b1-5249-424c-86e6-f3829784083c}"
export ZALMEZO_EXCHANGE_STORE="${ZALMEZO_EXCHANGE_STORE:-$ROOT/.run/exchange-store.json}"
[ -f "$ZALMEZO_EXCHANGE_STORE" ] || cp "$ROOT/stubs/ExchangeServer/exchange-store.sample.json" "$ZALMEZO_EXCHANGE_STORE"
dotnet build "$ROOT/ZALMEZO.WindowsService/ZALMEZO.WindowsService.csproj" -c Release -v q -nologo
exec dotnet "$ROOT/ZALMEZO.WindowsService/bin/Release/net10.0/ZALMEZO.WindowsService.dll" "$@"
