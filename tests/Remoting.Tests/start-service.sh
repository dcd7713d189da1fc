#!/bin/sh
# Starts the remoting service as the README says (`mono Obrotro.XenApp.Commands.Remoting.exe console`), its
# message box on a virtual display, in a UTS namespace whose machine name is "localhost": Mono's net.tcp
# listener binds the first address of the machine name, which on this machine is not loopback, and binds
# every address (so 127.0.0.1 too) for "localhost". Run under setsid; writes its process group id to $1.
echo $$ > "$1"
exec unshare --uts sh -c 'hostname localhost && exec xvfb-run -a mono "$0" console' "$2"
