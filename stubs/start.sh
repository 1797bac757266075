#!/bin/sh
# Starts the add-in as a user runs it: builds, sets up and starts the stand-in services (unless they already run),
# then the Outlook stand-in with the add-in loaded, under this display or under Xvfb. Arguments go to the services
# (--user EMAIL, --next-version X.Y.Z); QUABENOR_USER names Outlook's current user.
set -e
cd "$(dirname "$0")/.."
host="$PWD/stubs/OutlookHost/bin/Debug/net48"
bin="$host" . stubs/env.sh
dotnet build Quabenor.Outlook.slnx -v q -nologo >/dev/null
stubs/Services/setup.sh
if ! curl -s -o /dev/null https://api.meetings.example/v1/users/me; then
  dotnet stubs/Services/bin/Debug/net10.0/Services.dll "$@" > services.log 2>&1 &
  trap 'kill $! 2>/dev/null' EXIT
  sleep 3
  echo "services: started, their log is services.log"
fi
export LD_PRELOAD="$shell"
if [ -n "$DISPLAY" ]; then mono "$host/OutlookHost.exe"; else xvfb-run -a -s "-screen 0 1280x1024x24" mono "$host/OutlookHost.exe"; fi
