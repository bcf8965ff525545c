/*
 * String helpers used across the framework: blank tests, path and URL checks, the %%Name%%
 * placeholders of the product's URLs, and the enum names of a licence condition.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Ralbevel.ApplicationUtils
{
    public static class StringExtensions
    {
        /// <summary>
        /// True for null, empty or white space only.
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// True for a rooted path without invalid path characters.
        /// </summary>
        public static bool IsValidPath(this string value)
        {
            if (value.IsNullOrWhiteSpace() || value.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                return false;
            try
            {
                return Path.IsPathRooted(value) && Path.GetFullPath(value) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True for an absolute http, https or ftp URL.
        /// </summary>
        public static bool IsValidUrl(this string value)
        {
            Uri uri;
            return !value.IsNullOrWhiteSpace() && Uri.TryCreate(value, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp);
        }

        /// <summary>
        /// Replaces %%ProductTitle%%, %%SetupUpgradeCode%% and %%SetupVersion%% with the values of
        /// AppHelper; a missing value gives an empty text.
        /// </summary>
        public static string ResolveParameter(this string value)
        {
            if (value == null)
                return null;
            return value.Replace("%%ProductTitle%%", AppHelper.Instance.ProductTitle ?? "")
                .Replace("%%SetupUpgradeCode%%", AppHelper.Instance.SetupUpgradeCode ?? "")
                .Replace("%%SetupVersion%%", AppHelper.Instance.SetupVersion ?? "");
        }

        /// <summary>
        /// Replaces each whole-word member name of the enum with its number, so that a condition
        /// such as "FULL = FULL_EXPIRED" becomes "9 = 10" for DataTable.Compute.
        /// </summary>
        public static string ReplaceEnumNamesWithValues(this string value, Type enumType)
        {
            foreach (string name in Enum.GetNames(enumType))
            {
                value = Regex.Replace(value, @"\b" + name + @"\b", Convert.ToInt64(Enum.Parse(enumType, name)).ToString());
            }
            return value;
        }
    }
}
