/*
 * Lets the entry assembly choose where TranslationManager takes its texts from, e.g.
 * [assembly: AssemblyTranslationProvider(TranslationProviderEnum.XMLTranslationProvider)].
 * Without the attribute the resx texts are used.
 */
using System;

namespace Ralbevel.Localization
{
    public enum TranslationProviderEnum
    {
        ResxTranslationProvider,
        XMLTranslationProvider
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyTranslationProvider : Attribute
    {
        public AssemblyTranslationProvider(TranslationProviderEnum translationProvider)
        {
            this.TranslationProvider = translationProvider;
        }

        public TranslationProviderEnum TranslationProvider { get; }
    }
}
