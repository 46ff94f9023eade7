/*
 * Holds a Windows version number and its details, names the release from the major, minor and
 * build numbers, and orders and compares versions by those three numbers alone. The constructor
 * looks up the release name when none is given, and ToString joins the parts that are set into one
 * line. CompareTo backs the ordering operators, while Equals and GetHashCode use the same three
 * fields, so revision, service pack, product type and architecture never affect equality or order.
 */
using System.Collections.Generic;

namespace Renvirix.Utils
{
    public class WinVersionInfo
    {
        public int Major { get; }
        public int Minor { get; }
        public int Build { get; }
        public int Revision { get; }
        public string ReleaseName { get; }
        public string ServicePack { get; }
        public WinProductType ProductType { get; }
        public string ProcessorArchitecture { get; }

        public WinVersionInfo(
            int major = 0, int minor = 0, int build = 0, int revision = 0, 
            string releaseName = "", string servicePack = "", 
            WinProductType productType = WinProductType.Unknown, 
            string processorArchitecture = "")
        {
            Major = major;
            Minor = minor;
            Build = build;
            Revision = revision;
            // Must stay after the numeric assignments above, because GetWindowsReleaseName reads
            // Major, Minor and Build, which would still be zero if set later and would give the
            // unknown name. A null or empty name falls back to that lookup.
            ReleaseName =
                (string.IsNullOrEmpty(releaseName) ?
                    GetWindowsReleaseName() :
                    releaseName);
            ServicePack = servicePack;
            ProductType = productType;
            ProcessorArchitecture = processorArchitecture;
        }

        /// <summary>
        /// Maps 6.3 to Windows 8.1 and maps 10.0 to a name by exact build match in the static
        /// table; any other major and minor pair gives the generic unknown text.
        /// </summary>
        public string GetWindowsReleaseName()
        {
            switch (Major)
            {
                case 6:
                    switch (Minor)
                    {
                        case 3: return "Windows 8.1";
                        default: return "Windows release unknown";
                    }
                case 10:
                    switch (Minor)
                    {
                        case 0:
                            if (_BuildsToReleaseNames.ContainsKey(Build))
                                return _BuildsToReleaseNames[Build];
                            else
                            {
                                // Builds missing from the table are split at 22000: 10.0.22635
                                // gives Windows 11 unknown, while 10.0.19046 gives Windows 10
                                // unknown.
                                if (Build >= 22000)
                                    return "Windows 11 unknown";
                                else
                                    return "Windows 10 unknown";
                            }
                        default: return "Windows release unknown";
                    }
                default: return "Windows release unknown";
            }
        }

        /// <summary>
        /// Example: 10.0.19045.3803 with architecture x64, no service pack and an unknown product
        /// type gives "Windows 10 22H2 (10.0.19045.3803) x64".
        /// </summary>
        public override string ToString()
        {
            var items = new List<string>() { ReleaseName };
            items.Add($"({Major}.{Minor}.{Build}.{Revision})");
            if (!string.IsNullOrEmpty(ServicePack))
                items.Add($"service pack {ServicePack}");
            if (ProductType != WinProductType.Unknown)
                items.Add(WinProductTypeEnum.GetDisplayString(ProductType));
            if (!string.IsNullOrEmpty(ProcessorArchitecture))
                items.Add(ProcessorArchitecture);
            return string.Join(" ", items);
        }

        /// <summary>
        /// A null other sorts below this instance. The tuples compare field by field, so 10.0.19045
        /// is below 10.0.22000 because Build decides once Major and Minor tie; Revision is never
        /// compared.
        /// </summary>
        public int CompareTo(WinVersionInfo other)
        {
            if (other == null)
                return 1;

            var current = (Major, Minor, Build);
            var target = (other.Major, other.Minor, other.Build);
            return current.CompareTo(target);
        }

        #region operator overrides
        // https://docs.microsoft.com/en-us/dotnet/api/system.operatorkeyword?view=net-6.0
        public static bool operator <(WinVersionInfo left, WinVersionInfo right)
        {
            // Null sorts below any instance: null < x holds only for a non-null x, null > x is
            // never true, null <= x always holds, and null >= x holds only when x is null.
            if (left == null)
                return right != null;
            return left.CompareTo(right) < 0;
        }
        public static bool operator >(WinVersionInfo left, WinVersionInfo right)
        {
            if (left == null)
                return false;
            return left.CompareTo(right) > 0;
        }
        public static bool operator <=(WinVersionInfo left, WinVersionInfo right)
        {
            if (left == null)
                return true;
            return left.CompareTo(right) <= 0;
        }
        public static bool operator >=(WinVersionInfo left, WinVersionInfo right)
        {
            if (left == null)
                return right == null;
            return left.CompareTo(right) >= 0;
        }
        public static bool operator ==(WinVersionInfo left, WinVersionInfo right)
        {
            // The casts to object keep these checks from calling this operator again. The same
            // reference, including two nulls, counts as equal.
            if ((object)left == (object)right) return true;
            if ((object)left == null || (object)right == null) return false;
            return left.Equals(right);
        }
        public static bool operator !=(WinVersionInfo left, WinVersionInfo right)
        {
            return !(left == right);
        }
        public override bool Equals(object obj)
        {
            var other = obj as WinVersionInfo;
            if (other is null) return false;

            // Only the three numbers count, matching CompareTo, so versions that differ only in
            // revision are equal.
            return (Major == other.Major) && (Minor == other.Minor) && (Build == other.Build);
        }
        #endregion

        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal versions give equal
            // hashes.
            return (Major, Minor, Build).GetHashCode();
        }

        // https://learn.microsoft.com/en-us/windows/release-health/release-information
        static readonly Dictionary<int, string> _BuildsToReleaseNames = new Dictionary<int, string>
        {
            { 10240, "Windows 10 1507" },
            { 10586, "Windows 10 1511" },
            { 14393, "Windows 10 1607" },
            { 15063, "Windows 10 1703" },
            { 16299, "Windows 10 1709" },
            { 17134, "Windows 10 1803" },
            { 17763, "Windows 10 1809" },
            { 18362, "Windows 10 1903" },
            { 18363, "Windows 10 1909" },
            { 19041, "Windows 10 2004" },
            { 19042, "Windows 10 20H2" },
            { 19043, "Windows 10 21H1" },
            { 19044, "Windows 10 21H2" },
            { 19045, "Windows 10 22H2" },
            { 20348, "Windows Server 2022" },
            { 22000, "Windows 11 21H2" },
            { 22621, "Windows 11 22H2" },
            { 22631, "Windows 11 23H2" },
            { 26100, "Windows 11 24H2" },
            { 26200, "Windows 11 25H2" },
        };
    }
}
