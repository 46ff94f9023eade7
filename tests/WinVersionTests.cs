/*
 * Tests WinVersion detection on the running host, version ordering and equality, release names,
 * and the text form of WinVersionInfo.
 */
using System;
using Renvirix.Utils;
using Xunit;

namespace Tests
{
    public class WinVersionTests
    {
        [Fact]
        public void GetsRunningVersionFromRtlGetVersion()
        {
            // A native 64-bit process on 64-bit Windows has no PROCESSOR_ARCHITEW6432.
            Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "AMD64");
            WinVersionInfo current = WinVersion.GetWinVersion();
            // Expects the host to be Windows 11 23H2 workstation.
            Assert.Equal(WinVersion.Win11_23H2, current);
            Assert.Equal(WinProductType.Workstation, current.ProductType);
            Assert.StartsWith("Windows 11", current.ReleaseName);
            Assert.Equal("AMD64", current.ProcessorArchitecture);
            // A second call returns the same instance, so the result is cached.
            Assert.Same(current, WinVersion.GetWinVersion());
        }

        [Fact]
        public void OrdersAndComparesByMajorMinorBuild()
        {
            WinVersionInfo none = null;
            Assert.True(WinVersion.Win10_22H2 < WinVersion.Win11);
            Assert.True(WinVersion.Win11_24H2 > WinVersion.Win11_23H2);
            Assert.True(WinVersion.Win10 <= WinVersion.Win10_1507);
            // A null version sorts below every version: null < WIN81 holds, while WIN81 < null and
            // null >= WIN81 do not.
            Assert.True(none < WinVersion.WIN81);
            Assert.False(WinVersion.WIN81 < none);
            Assert.False(none >= WinVersion.WIN81);

            var patched = new WinVersionInfo(10, 0, 19045, 3000, "x", "1", WinProductType.Server, "AMD64");
            // Equality and the hash use only major, minor and build; revision, name, service pack,
            // product type and architecture are ignored.
            Assert.True(patched == WinVersion.Win10_22H2);
            Assert.Equal(WinVersion.Win10_22H2.GetHashCode(), patched.GetHashCode());
            Assert.True(patched != WinVersion.Win11);
            Assert.False(patched.Equals("10.0.19045"));
        }

        [Fact]
        public void NamesReleasesAndFormats()
        {
            Assert.Equal("Windows 10 22H2", WinVersion.Win10_22H2.ReleaseName);
            Assert.Equal("Windows 8.1", WinVersion.WIN81.ReleaseName);
            // Builds with no named release on 10.0 are named by family: 22100 as Windows 11
            // unknown and 19046 as Windows 10 unknown. Other major or minor numbers get the
            // generic name.
            Assert.Equal("Windows 11 unknown", new WinVersionInfo(10, 0, 22100).ReleaseName);
            Assert.Equal("Windows 10 unknown", new WinVersionInfo(10, 0, 19046).ReleaseName);
            Assert.Equal("Windows release unknown", new WinVersionInfo(6, 1, 7601).ReleaseName);
            Assert.Equal("Windows release unknown", new WinVersionInfo(10, 1, 0).ReleaseName);

            // ToString puts the four-part version in parentheses after the release name, followed
            // by the service pack, the product type text and the architecture when they are given.
            Assert.Equal("Windows 10 22H2 (10.0.19045.0)", new WinVersionInfo(10, 0, 19045).ToString());
            Assert.Equal("Custom (10.0.20348.5) service pack 1.2 domain controller AMD64",
                new WinVersionInfo(10, 0, 20348, 5, "Custom", "1.2", WinProductType.DomainController, "AMD64").ToString());
            Assert.Equal("server", WinProductType.Server.GetDisplayString());
            Assert.Equal("workstation", WinProductType.Workstation.GetDisplayString());
        }
    }
}
