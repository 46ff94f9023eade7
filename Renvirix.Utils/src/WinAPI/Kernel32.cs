/*
 * Declares kernel32 functions that control where Windows looks for DLLs to load, and one that
 * reads the current thread ID.
 */
using System;
using System.Runtime.InteropServices;

namespace Renvirix.Utils.WinAPI
{
    public static class Kernel32
    {
        [DllImport("kernel32.dll", EntryPoint = "SetDefaultDllDirectories")]
        public static extern bool SetDefaultDllDirectories(int DirectoryFlags);

        /// <summary>
        /// Flags for SetDefaultDllDirectories; they are bit values and can be combined with OR.
        /// </summary>
        public const int LOAD_LIBRARY_SEARCH_DEFAULT_DIRS = 0x00001000;
        public const int LOAD_LIBRARY_SEARCH_SYSTEM32 = 0x00000800;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr AddDllDirectory(string NewDirectory);

        [DllImport("kernel32.dll", EntryPoint = "SetDllDirectoryW", CharSet = CharSet.Unicode)]
        public static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Returns IntPtr, so the value can be passed directly as the threadId argument of
        /// User32.SetWindowsHookEx.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentThreadId();
    }
}
