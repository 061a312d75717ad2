#!/bin/sh
# Builds the Windows display API stand-in (see winapi_stub.h) with gcc into the folder of the assemblies:
#   sh stubs/winapi/build.sh <folder>  ->  <folder>/libuser32.so, libgdi32.so, libkernel32.so, libatiadlxx.so and the example displays.txt
set -e
out="${1:-.}"
src="$(cd "$(dirname "$0")" && pwd)"
cc="${CC:-gcc}"
flags="-O2 -Wall -std=gnu11 -fPIC -shared -fvisibility=hidden"
mkdir -p "$out"
$cc $flags -o "$out/libuser32.so" "$src/user32.c" "$src/winapi_stub.c" -ldl
$cc $flags -o "$out/libgdi32.so" "$src/gdi32.c" "$src/winapi_stub.c" -ldl
$cc $flags -o "$out/libkernel32.so" "$src/kernel32.c" -ldl
$cc $flags -o "$out/libatiadlxx.so" "$src/atiadlxx.c" "$src/winapi_stub.c" -ldl
cp "$src/displays.txt" "$out/displays.txt"
