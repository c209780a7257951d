#!/usr/bin/env bash
# Starts the example SR server on a copy of the sample SEERoot of stubs/ in /tmp/SEESRServer:
# registers it in Mono's registry, gives the current user the sample profile, creates the input
# folder, then builds and runs the example. Enter (or the end of standard input) stops it.
set -e
cd "$(dirname "$0")/.."
root=/tmp/SEESRServer
rm -rf "$root/SEERoot"
mkdir -p "$root/QueuedDictations" "$root/EventLog"
cp -r stubs/SEERoot "$root/SEERoot"
mv "$root/SEERoot/ServerConfig/Users/SampleUser.xml" "$root/SEERoot/ServerConfig/Users/$(id -un).xml"
csharp -e "Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\SOFTWARE\Zentevik\SpeechExec\", \"SEERoot\", \"$root/SEERoot\");"
dotnet build example/Example.csproj -nologo -v q
MONO_IOMAP=all MONO_EVENTLOG_TYPE="local:$root/EventLog" mono example/bin/Debug/net48/Example.exe
