#!/bin/bash
# Builds (when needed) and starts the program under Mono, with the SQL Server stand-in running.
# Without a display it runs under Xvfb. Arguments are handed to the program.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
exe=001_TorderelPrivomexCustomSapConv/bin/Debug/net48/SapTorderelCvByD.exe
[ -f "$exe" ] || dotnet build SapConv.sln -nologo -v q
if [ -f stubs/sqlserver.sh ]; then bash stubs/sqlserver.sh start; fi
export PATH="$PWD/stubs/bin:$PATH"
# Mono 6.8 never hands a URL to xdg-open (mono/mono#17204): it runs a URL only when it is found as a
# file on PATH, so the address that ? > Impressum opens is laid out as one that calls xdg-open.
urlbin="${TMPDIR:-/tmp}/sapconv-urls"
mkdir -p "$urlbin/http:/www.vendor.example"
printf '#!/bin/sh\nexec xdg-open "http://www.vendor.example/impressum"\n' >"$urlbin/http:/www.vendor.example/impressum"
chmod +x "$urlbin/http:/www.vendor.example/impressum"
export PATH="$urlbin:$PATH"
# Help opens Content/Onlinehelp.chm relative to the current folder with Mono's help viewer.
export MONO_HELP_VIEWER="${MONO_HELP_VIEWER:-xchm}"
cd "$(dirname "$exe")"
if [ -n "$DISPLAY" ]; then
	exec mono "$(basename "$exe")" "$@"
else
	exec xvfb-run -a -s "-screen 0 1280x1024x24" mono "$(basename "$exe")" "$@"
fi
