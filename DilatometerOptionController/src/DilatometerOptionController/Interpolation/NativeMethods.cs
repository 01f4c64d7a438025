/*
 * Imports the Windows kernel32 calls that load a native library at run time, find an exported
 * function in it by name, and free it; a zero handle means failure.
 */
using System;
using System.Runtime.InteropServices;

namespace DilatometerOptionController.Interpolation
{
    static class NativeMethods
    {
        [DllImport("kernel32")]
        public static extern IntPtr LoadLibrary(string dllToLoad);
        [DllImport("kernel32")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);
        [DllImport("kernel32")]
        public static extern bool FreeLibrary(IntPtr hModule);
    }
}
