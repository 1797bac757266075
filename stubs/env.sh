# Environment for running the add-in under Mono here, sourced by start.sh and test.sh with $bin the program's folder:
# libole32.so on the library path, Mono's browser engine from stubs/BrowserEngine, backslash paths allowed,
# stubs/xdg-open as the browser, and $shell, to preload into Mono: libshellexec.so, which opens links through it.
root=$(cd "$(dirname "$0")/.." && pwd)
export LD_LIBRARY_PATH="$bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export MONO_BROWSER_ENGINE=webkit MONO_IOMAP=all PATH="$root/stubs:$PATH" DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
shell="$bin/libshellexec.so"
