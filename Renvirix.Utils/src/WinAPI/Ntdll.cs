/*
 * Declares RtlGetVersion, which fills an OSVERSIONINFOEX with the running Windows version, and the
 * managed struct it marshals into.
 */
using System.Runtime.InteropServices;
using System;

namespace Renvirix.Utils.WinAPI
{
    public static class Ntdll
    {
        // https://stackoverflow.com/questions/2819934/detect-windows-version-in-net/2865959#2865959
        [DllImport("ntdll.dll", SetLastError = true)]
        public static extern int RtlGetVersion(ref OSVERSIONINFOEX lpVersionInformation);

        /// <summary>
        /// Win32 APIのOSVERSIONINFOEXに相当する構造体定義
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct OSVERSIONINFOEX
        {
            /// <summary>
            /// The caller must set this to Marshal.SizeOf of the struct before calling
            /// RtlGetVersion; the result is an NTSTATUS where 0 means success.
            /// </summary>
            public uint dwOSVersionInfoSize;
            public uint dwMajorVersion;
            public uint dwMinorVersion;
            public uint dwBuildNumber;
            public uint dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public UInt16 wServicePackMajor;
            public UInt16 wServicePackMinor;
            public UInt16 wSuiteMask;
            /// <summary>
            /// Windows reports 1 for workstation, 2 for domain controller and 3 for server, the
            /// same numbers WinProductType uses.
            /// </summary>
            public byte wProductType;
            public byte wReserved;
        }
    }
}
