# Sourced by stubs/start and tests/run: builds the stand-in adapter into stubs/lib under the names
# that Mono looks for, starts the stand-in update server on STUB_PORT (default 8399) unless one
# answers there already, and exports what the program needs to reach both.
stubs=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
mkdir -p "$stubs/lib"
gcc -shared -fPIC -o "$stubs/lib/libadapter.so" "$stubs/adapter.c" -lpthread || return 1
for name in hid setupapi kernel32 user32; do
  ln -sf libadapter.so "$stubs/lib/lib$name.so"
done
port=${STUB_PORT:-8399}
answers() { python3 -c "import socket; socket.create_connection(('127.0.0.1', $port), 1)" 2>/dev/null; }
if ! answers; then
  python3 "$stubs/server.py" "$port" &
  trap "kill $!" EXIT
  for i in $(seq 50); do answers && break; sleep 0.1; done
fi
export LD_LIBRARY_PATH="$stubs/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" http_proxy=http://127.0.0.1:$port LANG=en_US.UTF-8
