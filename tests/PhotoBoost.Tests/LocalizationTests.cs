using System.Globalization;
using System.Threading;
using Ralbevel.Localization;
using Xunit;

namespace PhotoBoost.Tests
{
    /// <summary>
    /// TranslationManager over the resx texts of SyreFen, the provider TranslationManager.Instance
    /// builds when the entry assembly names none.
    /// </summary>
    public class LocalizationTests
    {
        private static TranslationManager Manager()
        {
            return new TranslationManager { TranslationProvider = new ResxTranslationProvider() };
        }

        [Fact]
        public void KnownKeyGivesItsText()
        {
            Assert.Equal("Check for updates", Manager().Translate("IDS_DLG_T0_UPDATE_CHECK"));
        }

        [Fact]
        public void MissingKeyGivesMarkedKey()
        {
            Assert.Equal("!IDS_NO_SUCH_KEY!", Manager().Translate("IDS_NO_SUCH_KEY"));
        }

        [Fact]
        public void GetStringTurnsStoredLineBreaksIntoRealOnes()
        {
            TranslationManager manager = Manager();

            Assert.Contains(@"\r\n", (string)manager.Translate("IDS_TXT_T0_UPGRADE"));
            Assert.Equal("An upgrade to a newer version is available.\r\nClick OK to open the upgrade page.", manager.GetString("IDS_TXT_T0_UPGRADE"));
        }

        [Fact]
        public void LanguageWithoutTranslationsFallsBackToEnglish()
        {
            TranslationManager manager = Manager();
            CultureInfo previous = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");

                Assert.Equal("Check for updates", manager.Translate("IDS_DLG_T0_UPDATE_CHECK"));
                Assert.Equal(new[] { new CultureInfo("en-US") }, manager.Languages);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
            }
        }
    }
}
