/*
 * Texts from compiled resx resources. The parameterless form serves the framework's own table,
 * SyreFen.Properties.Resources. A lookup follows the calling thread's UI culture and falls back to
 * the neutral texts of the main assembly, as ResourceManager does. The languages are the
 * assembly's neutral language plus each culture with a satellite assembly beside it
 * (<folder>\<culture>\<assembly>.resources.dll).
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Ralbevel.Localization
{
    public class ResxTranslationProvider : ITranslationProvider
    {
        private readonly ResourceManager _resourceManager;
        private readonly List<CultureInfo> _languages = new List<CultureInfo>();

        public ResxTranslationProvider()
            : this(SyreFen.Properties.Resources.ResourceManager, typeof(ResxTranslationProvider).Assembly)
        {
        }

        public ResxTranslationProvider(string baseName, Assembly assembly)
            : this(new ResourceManager(baseName, assembly), assembly)
        {
        }

        private ResxTranslationProvider(ResourceManager resourceManager, Assembly assembly)
        {
            this._resourceManager = resourceManager;

            var neutral = (NeutralResourcesLanguageAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(NeutralResourcesLanguageAttribute));
            if (neutral != null)
            {
                this._languages.Add(new CultureInfo(neutral.CultureName));
            }

            string folder = Path.GetDirectoryName(assembly.Location);
            string satellite = assembly.GetName().Name + ".resources.dll";
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                if (culture.Name.Length > 0 && !this._languages.Contains(culture) && File.Exists(Path.Combine(folder, culture.Name, satellite)))
                {
                    this._languages.Add(culture);
                }
            }
        }

        public IList<CultureInfo> Languages
        {
            get { return this._languages; }
        }

        public object Translate(string key)
        {
            return this._resourceManager.GetObject(key);
        }

        public bool HasKey(string key, CultureInfo culture)
        {
            return this._resourceManager.GetObject(key, culture) != null;
        }
    }
}
