#!/usr/bin/env bash
# Writes the settings files beside an exe: config.sh BINDIR
set -e
mkdir -p "$1/ConfigFiles"
cat > "$1/ConfigFiles/Config.txt" <<CFG
theDBHost=127.0.0.1
theDBName=CalsaNex2015
theDBUser=shop
theDBPassword=shop
ServerHost=127.0.0.2
filesHost=127.0.0.1
CFG
printf 'Printer1' > "$1/ConfigFiles/PrinterName.txt"
