/*
 * A source of translated texts for TranslationManager. Translate looks a key up in the calling
 * thread's UI culture and gives null when the key is missing; Languages lists the cultures the
 * source holds texts for (never null).
 */
using System.Collections.Generic;
using System.Globalization;

namespace Ralbevel.Localization
{
    public interface ITranslationProvider
    {
        object Translate(string key);

        IList<CultureInfo> Languages { get; }

        bool HasKey(string key, CultureInfo culture);
    }
}
