#!/bin/sh
# Stand-in for registry keys that every Windows machine already has and Mono's registry lacks
# (Mono keeps it in /etc/mono/registry as root, one folder a key, names in lower case):
# the Internet Explorer "Version Vector" key the installer writes into, and HKCR\.<ext>\shell for
# each extension given (default: txt docx xlsx pdf), which the agent takes as "a default program
# is set for this file type".
# Usage (as root): stubs/windows-keys.sh [ext ...]
set -e
registry=/etc/mono/registry
mkdir -p "$registry/LocalMachine/software/microsoft/internet explorer/version vector"
[ $# -gt 0 ] || set -- txt docx xlsx pdf
for ext in "$@"; do
    mkdir -p "$registry/ClassesRoot/.$ext/shell"
done
