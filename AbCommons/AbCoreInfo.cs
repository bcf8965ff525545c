using System.Reflection;

[assembly: AssemblyVersion("1.0.0.0")]

namespace AbCommons
{
    /// <summary>
    /// Information about the Ab libraries themselves, written into the log header.
    /// </summary>
    public static class AbCoreInfo
    {
        /// <summary>
        /// Version of the Ab libraries as "major.minor.build".
        /// </summary>
        public static string VersionFormatted => typeof(AbCoreInfo).Assembly.GetName().Version.ToString(3);
    }
}
