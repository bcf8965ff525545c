/*
 * The texts in Resources.resx are English; ResxTranslationProvider offers this culture as the
 * neutral language, and lookups for it need no satellite assembly.
 */
using System.Resources;

[assembly: NeutralResourcesLanguage("en-US")]
