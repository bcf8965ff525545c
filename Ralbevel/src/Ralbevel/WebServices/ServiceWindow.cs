/*
 * A window whose constructor reads the digits before a trailing ".html" in its address, such as 12
 * from "note.12.html".
 */
namespace Ralbevel.WebServices
{
    using System.Text.RegularExpressions;
    using System.Windows;

    internal class ServiceWindow : Window
    {
        public ServiceWindow(string sURL)
        {
            Match match = Regex.Match(sURL, @"\.(\d+)\.html$");
            if (match.Success)
            {
                int result = int.Parse(match.Groups[1].Value);
            }
        }
    }
}
