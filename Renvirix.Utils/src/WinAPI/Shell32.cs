/*
 * Declares shell32 functions that resolve special folder paths and convert between display names,
 * item ID lists and file system paths.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Renvirix.Utils.WinAPI
{
    public static class Shell32
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern bool SHGetSpecialFolderPath(IntPtr hwnd, StringBuilder lpszPath, int nFolder, bool fCreate);

        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into a thrown exception; the returned pidl
        /// must be released with Ole32.CoTaskMemFree.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        public static extern void SHParseDisplayName([MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr bindingContext, [Out] out IntPtr pidl, uint sfgaoIn, [Out] out uint psfgaoOut);
        
        /// <summary>
        /// The char array must hold at least 260 characters (MAX_PATH), since the function writes
        /// the path into it without a length argument.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern bool SHGetPathFromIDList(IntPtr pidl, [Out] char[] pszPath);
    }
}
