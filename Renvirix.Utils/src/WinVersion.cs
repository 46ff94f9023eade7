/*
 * Reports the running Windows version as a WinVersionInfo and supplies fixed build reference
 * points to compare it with. GetWinVersion reads major, minor, build, service pack and product
 * type through RtlGetVersion, adds the UBR revision from the registry and picks a release name.
 * Server product types use a build-to-name table; other systems at major version 10 or above get
 * "Windows 10" or "Windows 11" plus the registry label from GetRunningVersionNameFromRegistry. The
 * first successful result is kept in _cachedVersion and returned on later calls.
 */
using Microsoft.Win32;
using Renvirix.Utils.WinAPI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Renvirix.Utils
{
    /// <summary>
    /// Known Windows builds to compare against, plus detection of the running version.
    /// </summary>
    public static class WinVersion
    {
        /// <summary>
        /// The reference points fill only major, minor and build; UBR is 0, the strings are empty
        /// and the product type is Unknown, so they serve only as comparison targets.
        /// </summary>
        public static readonly WinVersionInfo WIN81 = new WinVersionInfo(6, 3, 9600, 0, "", "", WinProductType.Unknown, "");

        public static readonly WinVersionInfo Win10 = new WinVersionInfo(10, 0, 10240, 0, "", "", WinProductType.Unknown, "");
        /// <summary>
        /// The same instance as Win10, so reference equality holds too.
        /// </summary>
        public static readonly WinVersionInfo Win10_1507 = WinVersion.Win10;
        /// <summary>
        /// Each Windows 10 feature update differs only in its build number, for example 10586 for
        /// 1511 and 19045 for 22H2.
        /// </summary>
        public static readonly WinVersionInfo Win10_1511 = new WinVersionInfo(10, 0, 10586, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win10_1607 = new WinVersionInfo(10, 0, 14393, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win10_1703 = new WinVersionInfo(10, 0, 15063, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win10_1709 = new WinVersionInfo(10, 0, 16299, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win10_1803 = new WinVersionInfo(10, 0, 17134, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win10_1809 = new WinVersionInfo(10, 0, 17763, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win10_1903 = new WinVersionInfo(10, 0, 18362, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win10_1909 = new WinVersionInfo(10, 0, 18363, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win10_2004 = new WinVersionInfo(10, 0, 19041, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win10_20H2 = new WinVersionInfo(10, 0, 19042, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win10_21H1 = new WinVersionInfo(10, 0, 19043, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win10_21H2 = new WinVersionInfo(10, 0, 19044, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win10_22H2 = new WinVersionInfo(10, 0, 19045, 0, "", "", WinProductType.Unknown, "");

        /// <summary>
        /// Build 20348 also appears in _ServerReleaseNames.
        /// </summary>
        public static readonly WinVersionInfo Winserver_2022 = new WinVersionInfo(10, 0, 20348, 0, "", "", WinProductType.Unknown, "");

        public static readonly WinVersionInfo Win11 = new WinVersionInfo(10, 0, 22000, 0, "", "", WinProductType.Unknown, "");
        /// <summary>
        /// Like Win10_1507, this reuses the existing Win11 instance instead of creating a new one.
        /// </summary>
        public static readonly WinVersionInfo Win11_21H2 = WinVersion.Win11;
        public static readonly WinVersionInfo Win11_22H2 = new WinVersionInfo(10, 0, 22621, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win11_23H2 = new WinVersionInfo(10, 0, 22631, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win11_24H2 = new WinVersionInfo(10, 0, 26100, 0, "", "", WinProductType.Unknown, "");
        public static readonly WinVersionInfo Win11_25H2 = new WinVersionInfo(10, 0, 26200, 0, "", "", WinProductType.Unknown, "");

        /// <summary>
        /// Filled only after a successful RtlGetVersion; a failure result is not cached and the
        /// call retries next time.
        /// </summary>
        private static WinVersionInfo _cachedVersion = null;

        /// <summary>
        /// Server releases are named by build number alone.
        /// </summary>
        private static readonly Dictionary<int, string> _ServerReleaseNames = new Dictionary<int, string>()
        {
            { 14393, "Windows Server 2016" },
            { 17763, "Windows Server 2019" },
            { 20348, "Windows Server 2022" },
            { 26100, "Windows Server 2025" }
        };

        /// <summary>
        /// 現在のWindowsのバージョン情報を取得する。
        /// </summary>
        /// <returns>現在のWindowsのバージョン情報</returns>
        public static WinVersionInfo GetWinVersion()
        {
            // Later calls skip the native call and the registry reads and return the same object.
            if (_cachedVersion != null)
            {
                return _cachedVersion;
            }

            // The struct must be created and its size field set before RtlGetVersion fills it.
            Ntdll.OSVERSIONINFOEX osInfo = new Ntdll.OSVERSIONINFOEX();

            // APIを呼び出すにあたり、初期化が必須
            osInfo.dwOSVersionInfoSize = (uint)Marshal.SizeOf(osInfo);

            // RtlGetVersion is used because it reports the real version; a nonzero status means
            // failure and all zeros are returned.
            if (Ntdll.RtlGetVersion(ref osInfo) != 0)
            {
                // This result is not stored in _cachedVersion.
                return new WinVersionInfo(0, 0, 0, 0, "", "", WinProductType.Unknown, "");
            }

            // The UBR stays 0 when the key cannot be opened.
            int ubr = 0;

            // UBR is the update revision; it stays 0 if the key or value is missing or not
            // numeric.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion"))
            {
                // OpenSubKey returns null when the key is missing, so the UBR lookup is skipped.
                if (key != null)
                {
                    object ubrValue = key.GetValue("UBR");

                    // The value is converted with ToString and then parsed, so a numeric value of
                    // any type is accepted and anything else leaves ubr at 0.
                    if (ubrValue != null && int.TryParse(ubrValue.ToString(), out var ubrInt))
                    {
                        ubr = ubrInt;
                    }
                }
            }

            string releaseName = "";

            try
            {
                // Product types 2 and 3 (domain controller and server) take the server naming
                // path.
                if (osInfo.wProductType > 1) // Server versions
                {
                    // A server's name comes from its build alone: build 17763 with product type 3
                    // gives "Windows Server 2019", while the same build on a workstation takes the
                    // Windows 10 branch.
                    if (_ServerReleaseNames.ContainsKey((int)osInfo.dwBuildNumber))
                    {
                        releaseName = _ServerReleaseNames[(int)osInfo.dwBuildNumber];
                    }
                    else
                    {
                        // A server build missing from the table still gets a non-empty name.
                        releaseName = "Windows server unknown";
                    }
                }
                else if (new WinVersionInfo
                    ((int)osInfo.dwMajorVersion, (int)osInfo.dwMinorVersion, (int)osInfo.dwBuildNumber, 0, "", "",
                        WinProductType.Unknown,"") >=
                    WinVersion.Win11)
                {
                    // The probe built above carries only major, minor and build from osInfo. When
                    // the registry has no label, the name ends with a trailing space, as in
                    // "Windows 11 ".
                    releaseName = "Windows 11 " + GetRunningVersionNameFromRegistry();
                }
                else if (osInfo.dwMajorVersion >= 10)
                {
                    // This branch covers major version 10 builds that are below the Win11
                    // reference. Versions below 10, such as 6.3, match neither branch and keep an
                    // empty name.
                    releaseName = "Windows 10 " + GetRunningVersionNameFromRegistry();
                }
            }
            catch
            {
                // Any registry or lookup failure leaves the release name empty rather than
                // failing.
                releaseName = "";
            }

            // With no service pack installed the string stays empty. Major 2 with minor 0 gives
            // "2", and major 1 with minor 1 gives "1.1".
            string servicePack = "";

            // Service Packがインストールされている場合はServiceVersionを表示用に組み立てる
            if (osInfo.wServicePackMajor != 0)
            {
                servicePack = $"{osInfo.wServicePackMajor}";

                // Service Packのマイナーバージョンが0でない場合はマイナーバージョンを付与する
                if (osInfo.wServicePackMinor != 0)
                {
                    servicePack += $".{osInfo.wServicePackMinor}";
                }
            }

            // 現在のアーキテクチャ (64/32bit) を判定する
            // https://stackoverflow.com/questions/336633/how-to-detect-windows-64-bit-platform-with-net/336637#336637
            string architectureType = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");

            // PROCESSOR_ARCHITEW6432 is set only for a 32-bit process on 64-bit Windows, so
            // reading it first reports the OS architecture rather than the process architecture.
            if (string.IsNullOrEmpty(architectureType))
            {
                // "X86" is used when neither variable is set.
                architectureType = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") ?? "X86";
            }

            // The product type byte is cast directly to WinProductType, so its numeric values must
            // line up with that enum.
            _cachedVersion = new WinVersionInfo((int)osInfo.dwMajorVersion, (int)osInfo.dwMinorVersion,
                (int)osInfo.dwBuildNumber, ubr,
                releaseName, servicePack, (WinProductType)osInfo.wProductType, architectureType);

            // Only this path stores a value, after RtlGetVersion has succeeded.
            return _cachedVersion;
        }

        /// <summary>
        /// Returns the feature-update label, or an empty string when none is stored.
        /// </summary>
        private static string GetRunningVersionNameFromRegistry()
        {
            // The key path matches the one used for UBR; registry key names are case-insensitive.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                if (key == null)
                {
                    return "";
                }

                // Win10 20H2 or later / Win11 21H2 or later
                object displayVersion = key.GetValue("DisplayVersion");

                // DisplayVersion is checked first because it holds labels such as "22H2".
                if (displayVersion != null)
                {
                    return displayVersion.ToString();
                }

                // Win10 1809 - 20H2
                object releaseId = key.GetValue("ReleaseID");

                // ReleaseID is the fallback for older releases and holds labels such as "1809".
                if (releaseId != null)
                {
                    return releaseId.ToString();
                }

                // Win10 1803 or earlier
                return "";
            }
        }
    }
}
