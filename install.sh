#!/usr/bin/env bash
# Installs what the build, the tests and the example site need on Debian (as root).
# The .NET SDK and npm come with the machine.
set -euo pipefail
apt-get update
DEBIAN_FRONTEND=noninteractive apt-get install -y \
  mono-complete libmono-system-web-mvc3.0-cil mono-fastcgi-server4 nginx
