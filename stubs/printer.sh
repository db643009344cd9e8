#!/usr/bin/env bash
# The printer is a device: CUPS with cups-pdf stands in for it, so a printed job becomes a PDF file
# (cups-pdf writes it under /var/spool/cups-pdf/ANONYMOUS or ~/PDF). Starts cupsd and makes the
# queue "PDF" the default.
pgrep -x cupsd >/dev/null || cupsd
for i in 1 2 3 4 5; do lpstat -r >/dev/null 2>&1 && break; sleep 1; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpoptions -d PDF >/dev/null
