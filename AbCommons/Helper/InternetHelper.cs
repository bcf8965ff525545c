using System.Diagnostics;

namespace AbCommons.Helper
{
    public static class InternetHelper
    {
        /// <summary>
        /// Opens the URL in the default browser.
        /// </summary>
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
