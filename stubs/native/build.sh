#!/bin/sh
# Stand-ins for Confx.dll, CFXSU.dll and user32.dll on Linux: builds libConfx.so, libCFXSU.so and
# libuser32.so once and copies them into each DEST folder (beside each program's exe, where Mono
# looks for "Confx.dll" as libConfx.so). Usage: stubs/native/build.sh DEST...
set -eu
[ $# -ge 1 ] || { echo "usage: $0 DEST..." >&2; exit 2; }
src=$(cd "$(dirname "$0")" && pwd)
out=$(mktemp -d)
trap 'rm -rf "$out"' EXIT
cc=${CC:-gcc}
flags="-O2 -fPIC -Wall -Wextra -fvisibility=hidden"
$cc $flags -c "$src/confx.c" -o "$out/confx.o"
# The entry point that both programs declare as "\u000B\u0006\t\u000C\u000B\u0002\t".
objcopy --redefine-sym "confx_hidden_activation=$(printf '\013\006\t\014\013\002\t')" "$out/confx.o"
$cc -shared "$out/confx.o" -o "$out/libConfx.so" -ldl
$cc $flags -shared "$src/cfxsu.c" -o "$out/libCFXSU.so"
$cc $flags -shared "$src/user32.c" -o "$out/libuser32.so"
for dest in "$@"; do
    mkdir -p "$dest"
    cp "$out/libConfx.so" "$out/libCFXSU.so" "$out/libuser32.so" "$dest/"
done
