/*
 * Checks LanguageLoader.Load against a saved settings file in INI form, or none. A saved
 * "language=en" selects english, and _T translates keys or returns an unknown key unchanged. A
 * locale without an alias is passed over when matching "de", which leaves english. A locale folder
 * without a language ini is not listed.
 */
using System.IO;
using SelneTro.Translation;
using Xunit;

namespace SelneTro.Translation.Tests
{
    public class LanguageLoaderTests
    {
        [Fact]
        public void LoadsLocaleAndTranslatesKeysFallingBackToTheKey()
        {
            var saved = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The settings file selects the alias "en".
            File.WriteAllText(saved, "[config]\r\nlanguage=en\r\n");

            var languages = LanguageLoader.Load(null, saved);

            Assert.Contains(languages, l => l.Key == "english" && l.Alias == "en");
            Assert.Equal("english", LanguageLoader.GetCurrentLanguage().Key);
            Assert.Equal("Save As", "SaveAs"._T());
            // An unknown key comes back as itself.
            Assert.Equal("NoSuchKey", "NoSuchKey"._T());
        }

        [Fact]
        public void LocaleWithoutAliasIsSkippedWhenMatchingAliases()
        {
            var saved = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(saved, "[config]\r\nlanguage=de\r\n");

            var languages = LanguageLoader.Load(null, saved);

            // The noalias locale is still listed, with a null Alias.
            Assert.Contains(languages, l => l.Key == "noalias" && l.Alias == null);
            // Matching "de" passes over the null-alias locale, and the current language ends up
            // english.
            Assert.Equal("english", LanguageLoader.GetCurrentLanguage().Key);
            Assert.Equal("Save As", "SaveAs"._English());
        }

        [Fact]
        public void LocaleFolderWithoutLanguageIniIsSkipped()
        {
            // With an empty settings path, only the listing of locale folders is tested.
            var languages = LanguageLoader.Load(null, "");

            Assert.DoesNotContain(languages, l => l.Key == "noini");
            Assert.Contains(languages, l => l.Key == "english");
            Assert.Contains(languages, l => l.Key == "noalias");
        }
    }
}
