#!/bin/sh
# Runs a command inside a fresh network namespace that has only loopback, with multicast routed to it,
# so that mDNS never leaves this machine. Needs root. Build first, outside: the namespace has no registry.
# Usage: ./loopback.sh COMMAND [ARGS...]
exec unshare -n sh -c 'ip link set lo up; ip link set lo multicast on; ip route add 224.0.0.0/4 dev lo; exec "$@"' sh "$@"
