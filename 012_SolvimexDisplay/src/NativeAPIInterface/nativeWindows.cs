/*
 * Declares the kernel32 calls that load a library, look up an export by name and release the
 * library. LoadLibrary binds the wide entry point with Unicode strings. GetProcAddress takes an
 * Ansi name with ExactSpelling, because it has no wide variant.
 */
using System;
using System.Runtime.InteropServices;

namespace Solvimex.Display.NativeAPIInterface
{
    /// <summary>
    /// kernel32 のライブラリ読み込み (ベンダー API や GDI を動的に読み込む)
    /// </summary>
    internal static class nativeWindows
    {
        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FreeLibrary(IntPtr hModule);
    }
}
