#!/usr/bin/env bash
# Installs what the tests need on Debian, then runs them: libgdiplus for System.Drawing, and
# CUPS with the cups-pdf backend as the stand-in printer, a queue named CintaPDF that turns
# each job into a PDF under ~/PDF.
set -euo pipefail
cd "$(dirname "$0")/.."

missing=()
for p in libgdiplus cups printer-driver-cups-pdf; do
    dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p")
done
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi

running() { lpstat -r 2>/dev/null | grep -qx "scheduler is running"; }
running || cupsd
for _ in $(seq 30); do running && break; sleep 1; done
lpstat -p CintaPDF >/dev/null 2>&1 ||
    lpadmin -p CintaPDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd

dotnet test tests/CintaStudio.Tests
