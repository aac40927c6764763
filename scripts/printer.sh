#!/usr/bin/env bash
# CUPS with cups-pdf and a queue named Printer1; printed pages land as PDF files in the
# printing user's ~/PDF.
set -e
pgrep -x cupsd >/dev/null || { (service cups start || cupsd) >/dev/null 2>&1 || cupsd; sleep 2; }
for i in $(seq 20); do lpstat -r >/dev/null 2>&1 && break; sleep 1; done
if ! lpstat -p Printer1 >/dev/null 2>&1; then
  ppd=$(ls /usr/share/ppd/cups-pdf/*.ppd 2>/dev/null | head -1)
  lpadmin -p Printer1 -E -v cups-pdf:/ ${ppd:+-P "$ppd"}
fi
cupsenable Printer1; cupsaccept Printer1
lpadmin -d Printer1
