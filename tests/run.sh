#!/usr/bin/env bash
# The README's test command: builds the solution and runs every test on a clean checkout.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet test Backend.sln "$@"
