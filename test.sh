#!/usr/bin/env bash
# Builds the three parts and runs every test, installing first what a bare machine lacks.
set -euo pipefail
cd "$(dirname "$0")"

packages=(mono-complete xvfb xauth gcc fontconfig fonts-dejavu-core fonts-liberation cups printer-driver-cups-pdf xdg-utils)
missing=()
for p in "${packages[@]}"; do
  dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p")
done
sudo=""; [ "$(id -u)" -eq 0 ] || sudo="sudo"
if [ ${#missing[@]} -gt 0 ]; then
  $sudo apt-get update
  DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y --no-install-recommends "${missing[@]}"
fi
# The print test prints to the "PDF" queue of CUPS-PDF, which writes ~/PDF/*.pdf: the scheduler must run.
lpstat -r | grep -qx "scheduler is running" || $sudo /usr/sbin/cupsd
lpstat -p PDF >/dev/null 2>&1 || $sudo lpadmin -p PDF -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd -E 2>/dev/null
lpstat -d | grep -q "system default destination:" || $sudo lpadmin -d PDF

dotnet build PDFEditor.sln
runner="$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The editor keeps its settings and error log under $HOME: each run starts from none, with a temp
# folder of its own too, where the editor's hand-over pipe lies, so that the editors of two runs
# never hand files to each other. Its update check goes through http_proxy to a closed local port,
# so that no test calls out.
home="$(mktemp -d)"
HOME="$home" TMPDIR="$home" http_proxy=http://127.0.0.1:9 xvfb-run -a mono "$runner" tests/bin/PDFEditor.Tests.dll -parallel none "$@"
