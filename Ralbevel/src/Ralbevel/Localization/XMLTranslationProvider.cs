/*
 * Texts from XML files in a folder beside the given assembly: <folder>\<culture>.xml, e.g.
 * Resources\de-DE.xml, one element per key under the root element:
 * <Translations><IDS_DLG_T0_INFO>Info</IDS_DLG_T0_INFO></Translations>
 * (the form of TranslationManager's MISSINGTRANSLATION trace lines). A lookup uses the file of the
 * calling thread's UI culture, then that of its parent culture; each file found is a language.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace Ralbevel.Localization
{
    public class XMLTranslationProvider : ITranslationProvider
    {
        private readonly Dictionary<string, Dictionary<string, string>> _texts = new Dictionary<string, Dictionary<string, string>>();
        private readonly List<CultureInfo> _languages = new List<CultureInfo>();

        public XMLTranslationProvider(string folder, Assembly assembly)
        {
            string path = Path.Combine(Path.GetDirectoryName(assembly.Location), folder);
            if (!Directory.Exists(path))
            {
                return;
            }

            foreach (string file in Directory.GetFiles(path, "*.xml"))
            {
                CultureInfo culture;
                try
                {
                    culture = new CultureInfo(Path.GetFileNameWithoutExtension(file));
                }
                catch (CultureNotFoundException)
                {
                    continue;
                }

                this._texts[culture.Name] = XDocument.Load(file).Root.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
                this._languages.Add(culture);
            }
        }

        public IList<CultureInfo> Languages
        {
            get { return this._languages; }
        }

        public object Translate(string key)
        {
            return this.Lookup(key, Thread.CurrentThread.CurrentUICulture);
        }

        public bool HasKey(string key, CultureInfo culture)
        {
            return this.Lookup(key, culture) != null;
        }

        private string Lookup(string key, CultureInfo culture)
        {
            for (CultureInfo c = culture; c != null && c.Name.Length > 0; c = c.Parent)
            {
                Dictionary<string, string> texts;
                string text;
                if (this._texts.TryGetValue(c.Name, out texts) && key != null && texts.TryGetValue(key, out text))
                {
                    return text;
                }
            }

            return null;
        }
    }
}
