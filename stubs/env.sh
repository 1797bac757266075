# Environment for running the add-in under Mono here (sourced by start.sh and test.sh): libole32.so on the library
# path, Mono's browser engine from stubs/BrowserEngine, backslash paths allowed, and stubs/xdg-open as the browser.
root=$(cd "$(dirname "$0")/.." && pwd)
export LD_LIBRARY_PATH="$1${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export MONO_BROWSER_ENGINE=webkit MONO_IOMAP=all PATH="$root/stubs:$PATH" DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
