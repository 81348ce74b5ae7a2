#!/usr/bin/env bash
# The README's test command: installs and starts what the tests need, builds the solution and runs
# every test on a clean checkout.
set -euo pipefail
cd "$(dirname "$0")/.."
source scripts/services.sh
dotnet test Backend.sln "$@"
