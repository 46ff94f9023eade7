/*
 * Declares PathFindOnPath, which searches standard directories for a file and, on success,
 * overwrites the buffer with its full path.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Renvirix.Utils.WinAPI
{
    public static class Shlwapi
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern bool PathFindOnPath([In] [Out] StringBuilder pszFile, [In] string[] ppszOtherDirs);
    }
}
