using System;
using System.IO;
using AbCommons.Models;

namespace AbCommons.Helper
{
    /// <summary>
    /// Where the Ab libraries keep their files: everything lives under the company's folder in the
    /// user's local application data.
    /// </summary>
    public static class ApplicationPathHelper
    {
        /// <summary>
        /// %LOCALAPPDATA%\&lt;company&gt;
        /// </summary>
        public static string GetCompanyLocalAppDataPath(string company)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), company);
        }

        /// <summary>
        /// %LOCALAPPDATA%\&lt;company&gt;\&lt;app name&gt;
        /// </summary>
        public static string GetApplicationLocalAppDataPath(AppInformation appInformation)
        {
            return Path.Combine(GetCompanyLocalAppDataPath(appInformation.CompanyName), appInformation.AppName);
        }

        /// <summary>
        /// %LOCALAPPDATA%\&lt;company&gt;\&lt;app name&gt;\settings.json
        /// </summary>
        public static string GetApplicationJsonSettingsPath(AppInformation appInformation)
        {
            return Path.Combine(GetApplicationLocalAppDataPath(appInformation), "settings.json");
        }
    }
}
