using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AbCommons.Helper;
using AbLog.Commons.Interfaces;

namespace AbLanguage
{
    /// <summary>
    /// The selected language and the strings of one module in it.
    ///
    /// A module keeps its strings in keyed ResourceDictionary files: the host merges the default
    /// /&lt;module&gt;;component/Resources/Languages/Language.xaml itself; this class adds the
    /// dictionary of the selected language, Language.&lt;name&gt;.xaml (e.g. Language.de-DE.xaml) or
    /// else Language.&lt;two letters&gt;.xaml (e.g. Language.de.xaml), to the Application resources, after
    /// the default so that its keys win. Without such a file the default strings stay.
    /// </summary>
    public class Language
    {
        private const string FallbackLanguage = "en-US";

        private readonly string _module;
        private Uri _mergedSource;

        public LanguageMeta SelectedLanguage { get; private set; }

        /// <param name="code">Language name like "de-DE"; null or unknown selects en-US.</param>
        /// <param name="logger">May be null.</param>
        /// <param name="module">Assembly whose strings are loaded.</param>
        public Language(string code, IAbLog logger, string module)
        {
            _module = module;
            CultureInfo culture;
            try {
                culture = new CultureInfo(string.IsNullOrWhiteSpace(code) ? FallbackLanguage : code);
            }
            catch (CultureNotFoundException) {
                culture = new CultureInfo(FallbackLanguage);
            }
            SelectedLanguage = new LanguageMeta(culture);
            ViewHelper.ExecuteOnGuiThread(ApplyResources);
        }

        /// <summary>
        /// Selects another language and swaps the module's strings; an unknown code faults the task.
        /// </summary>
        public Task SetLanguage(string code)
        {
            try {
                SelectedLanguage = new LanguageMeta(new CultureInfo(code));
                return Task.Run(() => ViewHelper.ExecuteOnGuiThread(ApplyResources));
            }
            catch (Exception e) {
                var failed = new TaskCompletionSource<bool>();
                failed.SetException(e);
                return failed.Task;
            }
        }

        private void ApplyResources()
        {
            Application application = Application.Current;
            if (application == null || string.IsNullOrEmpty(_module)) {
                return;
            }
            var dictionaries = application.Resources.MergedDictionaries;
            if (_mergedSource != null) {
                foreach (var old in dictionaries.Where(d => d.Source == _mergedSource).ToList()) {
                    dictionaries.Remove(old);
                }
                _mergedSource = null;
            }
            CultureInfo culture = SelectedLanguage.CultureInfo;
            foreach (string name in new[] { culture.Name, culture.TwoLetterISOLanguageName }.Distinct()) {
                var source = new Uri("pack://application:,,,/" + _module + ";component/Resources/Languages/Language." + name + ".xaml", UriKind.Absolute);
                ResourceDictionary dictionary;
                try {
                    dictionary = new ResourceDictionary { Source = source };
                }
                catch (IOException) {
                    continue;
                }
                dictionaries.Add(dictionary);
                _mergedSource = dictionary.Source;
                return;
            }
        }
    }
}
