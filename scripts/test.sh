#!/usr/bin/env bash
# Builds and runs the tests against the services they need (scripts/services.sh), then stops them.
set -e
cd "$(dirname "$0")/.."
. scripts/services.sh
iniciar_servicos
trap parar_servicos EXIT
dotnet test tests
