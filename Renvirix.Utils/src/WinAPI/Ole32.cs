/*
 * Declares CoTaskMemFree, which frees memory handed out by the COM task allocator, such as a PIDL
 * from Shell32.SHParseDisplayName.
 */
using System.Runtime.InteropServices;
using System;

namespace Renvirix.Utils.WinAPI
{
    public static class Ole32
    {
        [DllImport("ole32.dll")]
        public static extern void CoTaskMemFree(IntPtr ptr);
    }
}
