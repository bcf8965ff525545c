using System.Globalization;

namespace AbLanguage
{
    /// <summary>
    /// A language: its name (e.g. "de-DE", as sent to the API) and its culture.
    /// </summary>
    public class LanguageMeta
    {
        public string LanguageName { get; }
        public CultureInfo CultureInfo { get; }

        public LanguageMeta(CultureInfo cultureInfo)
        {
            CultureInfo = cultureInfo;
            LanguageName = cultureInfo.Name;
        }
    }
}
