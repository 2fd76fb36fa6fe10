#!/usr/bin/env bash
# The printer for the print tests: Debian's CUPS with the cups-pdf queue "PDF" as the default printer,
# so a print job leaves a PDF in the folder /etc/cups/cups-pdf.conf names (Out ${HOME}/PDF); poppler's
# pdftotext/pdfinfo/pdftoppm read it back. chromium is the browser behind the WebView2 stand-in.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
if ! command -v cupsd >/dev/null || [ ! -e /usr/lib/cups/backend/cups-pdf ] || ! command -v pdftotext >/dev/null || ! command -v chromium >/dev/null; then
    apt-get update -qq
    apt-get install -y -qq cups printer-driver-cups-pdf poppler-utils chromium >/dev/null
fi
# Asked of the scheduler itself: a stopped session can leave a dead (zombie) cupsd that pgrep still finds
LC_ALL=C lpstat -r 2>/dev/null | grep -q "is running" || cupsd
for i in $(seq 50); do LC_ALL=C lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
lpadmin -d PDF
