using System;

namespace AbCommons.Helper
{
    /// <summary>
    /// The operating system, as sent to the API.
    /// </summary>
    public static class WindowsVersionHelper
    {
        public static string VersionString => Environment.OSVersion.VersionString;

        public static bool is64bit()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
