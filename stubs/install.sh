#!/usr/bin/env bash
# Stand-in for the server product's installer, which can't be had here. Usage: install.sh INSTALL_DIR STORE_DIR
# Lays in INSTALL_DIR the two parts the patch touches, and records INSTALL_DIR as the InstallPath value
# of the key the patch reads under HKLM, in the Mono registry store STORE_DIR (what MONO_REGISTRY_PATH names).
set -e
mkdir -p "$1/Control" "$1/Work/patchFolder"
touch "$1/Control/ControlUpload.ashx"
key="$2/LocalMachine/software/ralmeno/complianceguardian4"
mkdir -p "$key"
echo "<values><value name=\"InstallPath\" type=\"string\">$(cd "$1" && pwd)</value></values>" > "$key/values.xml"
