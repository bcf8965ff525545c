/*
 * Resolves and holds the application's display language and looks up translated text through a
 * pluggable ITranslationProvider. The static Instance getter builds the singleton. It picks an XML
 * or resx provider from an entry-assembly attribute, then picks a language and assigns it through
 * CurrentLanguage. That setter is the one place that switches the thread cultures, stores the
 * choice and raises LanguageChanged. Lookups go through Translate, with GetString and
 * FormatTranslation layered on top for string use.
 */
using Ralbevel.ApplicationUtils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace Ralbevel.Localization
{
    public class TranslationManager
    {
        /// <summary>
        /// Backing field for IsInDesignMode; Translate reads this flag on Instance to decide
        /// whether it may create a provider on demand.
        /// </summary>
        bool _bDesignMode = false;
        public bool IsInDesignMode
        {
            get
            {
                return this._bDesignMode;
            }
            set
            {
                this._bDesignMode = value;
            }
        }

        /// <summary>
        /// Raised after CurrentLanguage has switched cultures, so listeners can re-read their
        /// texts.
        /// </summary>
        public event System.EventHandler LanguageChanged;
        public CultureInfo CurrentLanguage
        {
            get
            {
                // The language is the calling thread's UI culture, and the setter changes only the
                // calling thread, so other threads keep their own culture.
                return Thread.CurrentThread.CurrentUICulture;
            }

            set
            {
                // Null, or a culture with the same name as the current one, is ignored: nothing is
                // written and no event fires. This also stops the fallback assignments below from
                // recursing once the fallback is already active.
                if (value != null && value.Name != Thread.CurrentThread.CurrentUICulture.Name)
                {
                    IList<CultureInfo> cultureList = _translationManager.TranslationProvider.Languages;
                    if (cultureList.Contains(value))
                    {
                        // Both cultures switch, one for text lookup and one for number and date
                        // formatting, then the name (for example "de-DE") is stored as "Language",
                        // which Instance reads on the next start.
                        Thread.CurrentThread.CurrentUICulture = value;
                        Thread.CurrentThread.CurrentCulture = value;
                        AppHelper.Instance.SetRegistryString("", "Language", value.Name);
                        this.OnLanguageChanged();
                    }
                    else
                    {
                        // For an unsupported culture the setter re-enters itself with en-US, else
                        // de-DE, else the provider's first language. Each candidate is in the
                        // list, so the recursion ends after one step, and the null that an empty
                        // list gives is ignored by the check above.
                        Trace.TraceWarning(String.Format("language: {0} is not supported!", value.NativeName));
                        if (cultureList.Contains(new CultureInfo("en-US")))
                        {
                            _translationManager.CurrentLanguage = new CultureInfo("en-US");
                        }
                        else if (cultureList.Contains(new CultureInfo("de-DE")))
                        {
                            _translationManager.CurrentLanguage = new CultureInfo("de-DE");
                        }
                        else
                        {
                            _translationManager.CurrentLanguage = _translationManager.Languages.FirstOrDefault();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives an empty list rather than null when no provider is set, so callers can enumerate
        /// without a check.
        /// </summary>
        public IList<CultureInfo> Languages
        {
            get
            {
                if (this.TranslationProvider != null)
                {
                    return this.TranslationProvider.Languages;
                }

                return new List<CultureInfo>();
            }
        }

        /// <summary>
        /// Volatile so reads outside the lock see the latest assignment.
        /// </summary>
        static volatile TranslationManager _translationManager = null;
        static object m_lock = new object();
        public static TranslationManager Instance
        {
            get
            {
                // A manager whose provider is null also counts as not built, so it is replaced by
                // a fresh one.
                if (_translationManager == null || _translationManager.TranslationProvider == null)
                {
                    lock (m_lock)
                    {
                        // Another thread may have built it while this one waited for the lock.
                        if (_translationManager != null && _translationManager.TranslationProvider != null)
                            return _translationManager;
                        _translationManager = new TranslationManager();

                        //if _translationProvider is null Setup TRanslationProvider
                        AssemblyTranslationProvider atp = (AssemblyTranslationProvider)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyTranslationProvider));
                        // The entry assembly's AssemblyTranslationProvider attribute can select an
                        // XML provider over "Resources"; any other value, or no attribute, uses
                        // the resx provider.
                        if (atp != null)
                        {
                            if (atp.TranslationProvider == TranslationProviderEnum.XMLTranslationProvider)
                            {
                                _translationManager.TranslationProvider = new XMLTranslationProvider(@"Resources", Assembly.GetEntryAssembly());
                            }
                            else
                            {
                                _translationManager.TranslationProvider = new ResxTranslationProvider();
                                if (_translationManager.TranslationProvider == null)
                                {
                                    _translationManager.TranslationProvider = new ResxTranslationProvider(@"Resources", Assembly.GetEntryAssembly());
                                    if (_translationManager.TranslationProvider == null)
                                    {
                                        throw new Exception("Not all required attributes (company and or title) are set!");
                                    }
                                }
                            }
                        }
                        else
                        {
                            _translationManager.TranslationProvider = new ResxTranslationProvider();
                            if (_translationManager.TranslationProvider == null)
                            {
                                _translationManager.TranslationProvider = new ResxTranslationProvider(@"Resources", Assembly.GetEntryAssembly());
                                if (_translationManager.TranslationProvider == null)
                                {
                                    throw new Exception("Not all required attributes (company and or title) are set!");
                                }
                            }
                        }

                        if (_translationManager.TranslationProvider == null)
                        {
                            throw new Exception("Not all required attributes (company and or title) are set!");
                        }

                        //if Currentlanguage == null setup Language
                        string sLanguage = null;
                        // Reads the "Language" value that the CurrentLanguage setter writes,
                        // passing the CurrentUser and LocalMachine hives.
                        sLanguage = AppHelper.Instance.GetRegistryString("", "Language", null, new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine });
                        // With no stored name, the entry assembly's NeutralResourcesLanguage
                        // culture is used, else the thread's current UI culture.
                        if (String.IsNullOrEmpty(sLanguage))
                        {
                            NeutralResourcesLanguageAttribute nrla = (NeutralResourcesLanguageAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(NeutralResourcesLanguageAttribute));
                            if (nrla != null)
                            {
                                sLanguage = nrla.CultureName;
                            }
                            else
                            {
                                sLanguage = Thread.CurrentThread.CurrentUICulture.Name;
                            }
                        }

                        if (!String.IsNullOrEmpty(sLanguage))
                        {
                            IList<CultureInfo> languages = _translationManager.TranslationProvider.Languages;
                            bool bFoundCulture = false;
                            foreach (CultureInfo ci in languages)
                            {
                                // The match ignores case, so a stored "DE-de" matches a provider
                                // culture "de-DE". The name is then passed to the setter and the
                                // method returns at once.
                                int iRet = String.Compare(ci.ToString(), sLanguage, true);
                                if (iRet == 0)
                                {
                                    _translationManager.CurrentLanguage = new CultureInfo(sLanguage);
                                    bFoundCulture = true;
                                    break;
                                }
                            }
                            if (bFoundCulture)
                            {
                                return _translationManager;
                            }

                            // When the preferred name isn't offered, the current UI culture, en-US
                            // and the first provider language are tried in that order.
                            if (languages.Contains(Thread.CurrentThread.CurrentUICulture))
                            {
                                _translationManager.CurrentLanguage = Thread.CurrentThread.CurrentUICulture;
                            }
                            else if (languages.Contains(new CultureInfo("en-US")))
                            {
                                _translationManager.CurrentLanguage = new CultureInfo("en-US");
                            }
                            else
                            {
                                _translationManager.CurrentLanguage = languages.FirstOrDefault();
                            }
                        }
                        else
                        {
                            // Reached only when every source gives an empty name, for example an
                            // invariant UI culture with no neutral resources attribute.
                            throw new Exception("No translation files were found!");
                        }
                    }
                }

                return _translationManager;
            }
        }

        void OnLanguageChanged()
        {
            // The sender is this manager and the args are empty, so subscribers must read
            // CurrentLanguage themselves.
            if (this.LanguageChanged != null)
            {
                this.LanguageChanged(this, System.EventArgs.Empty);
            }
        }

        public ITranslationProvider TranslationProvider { get; set; }

        public string GetString(string key)
        {
            string value = this.Translate(key) as string;
            if ((value != null) && (value.Length > 0))
            {
                // Stored texts hold line breaks as the literal escape backslash-r backslash-n, and
                // this turns them into real CR LF. Empty text passes through unchanged; a
                // translation that isn't a string gives null.
                value = value.Replace(@"\r\n", "\r\n");
            }
            return value;
        }

        public string FormatTranslation(string value, params object[] args)
        {
            // The translated text is the format string, so a text "{0} files" with the argument 3
            // gives "3 files". A missing key formats "!key!" instead.
            return String.Format(GetString(value), args);
        }

        public object Translate(string key)
        {
            //could be someone has set an attached property with design mode on,
            //in that case we need to suppress any error messages from the translation
            if (this.TranslationProvider == null && Instance.IsInDesignMode)
            {
                //so we have design mode -> we can use resources
                Instance.TranslationProvider = new XMLTranslationProvider(@"Resources", Assembly.GetEntryAssembly());
            }
            
            // A null result from the provider writes a trace line such as
            // <Save>MISSINGTRANSLATION</Save> and falls through to the marker below.
            if (this.TranslationProvider != null)
            {
                object translation = this.TranslationProvider.Translate(key);
                if (translation != null)
                {
                    return translation;
                }

                Trace.WriteLine(String.Format(@"<{0}>MISSINGTRANSLATION</{0}>", key));
            }

            // Translate never returns null: key "Save" with no translation gives "!Save!".
            return String.Format(@"!{0}!", key);
        }

        public bool HasKey(string key, CultureInfo culture)
        {
            // Checks a given culture, independent of CurrentLanguage.
            return this.TranslationProvider.HasKey(key, culture);
        }
    }
}
