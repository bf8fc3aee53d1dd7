using System;
using System.IO;

namespace PDFEditor.Check4Update
{
    /// <summary>
    /// Values sent with the update check. The install dates are read from the installed files: the
    /// program file is replaced by every install, its folder stays from the first one.
    /// </summary>
    public static class UrlParameter
    {
        public static string GetInstallDateUnixTS()
        {
            return ToUnixTS(File.GetLastWriteTimeUtc(Path.Combine(AssemblyDetails.AssemblyDirectory, AssemblyDetails.AssemblyName)));
        }

        public static string GetFirstInstallDateUnixTS()
        {
            return ToUnixTS(Directory.GetCreationTimeUtc(AssemblyDetails.AssemblyDirectory));
        }

        /// <summary>
        /// Nothing on this machine sets the kt parameter, so it is sent empty.
        /// </summary>
        public static string GetParameterKT()
        {
            return string.Empty;
        }

        private static string ToUnixTS(DateTime utc)
        {
            return ((long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
        }
    }
}
