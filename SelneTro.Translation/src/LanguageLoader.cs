/*
 * Loads UI translations from the Locales subfolders under the application base directory. It keeps
 * them, the installed locale list and the current locale in static fields shared by the whole
 * process. Load must run first: it records the logger and the saved-language file path, parses
 * each subfolder's Language.ini into a per-locale string table, and picks the current locale. _T
 * and _English look strings up in those tables. SetCurrentLanguage switches the locale, rewrites
 * the saved file in the form GetSaveLanguageAlias reads, and broadcasts a LanguageChangedMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.Translation
{
    public class LanguageLoader
    {
        /// <summary>
        /// Maps a locale Key to its key-to-text table; ReadLocales fills it, and _T and _English
        /// read it.
        /// </summary>
        static Dictionary<string,Dictionary<string,string>> _languageDictionary=new Dictionary<string, Dictionary<string, string>>();
        private static Language _currentLocale;
        private static List<Language> _configLang=new List<Language>();
        private static string _currentLanguagePath;
        private static ILog _logger;

        public static List<Language> Load(ILog logger,string currentLanguagePath)
        {
            var pathLocales = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Locales");
            _logger = logger;
            _currentLanguagePath = currentLanguagePath;
            var defaultLang=GetSaveLanguageAlias(_currentLanguagePath);
            // If the Locales folder is missing or reading a Language.ini throws, reading stops and
            // the error is only logged; with no locale loaded none is chosen, and _T returns keys
            // unchanged.
            try
            {
                ReadLocales(pathLocales);
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.ERROR,"LanguageLoader rReadLocales error:.",ex);
            }

            if (!string.IsNullOrEmpty(defaultLang))
            {
                // A locale whose Language.ini has no Alias= line has a null Alias and never matches.
                _currentLocale = _configLang.FirstOrDefault(t => defaultLang.Equals(t.Alias));
            }

            // Fallback order: the saved alias, then a locale whose Key is exactly "english"
            // (case-sensitive), then the first locale, which stays null when none were loaded.
            if (_currentLocale == null)
            {
                _currentLocale = _configLang.FirstOrDefault(t => t.Key.Equals("english"));
            }

            if (_currentLocale == null)
            {
                _currentLocale = _configLang.FirstOrDefault();
            }

            return _configLang;
        }

        /// <summary>
        /// Returns the text after "language=" in the saved file, or an empty string when the file
        /// is missing, has no such entry or cannot be read. The pattern stops only at a space, so
        /// line breaks are caught and then stripped: "[config]\r\nlanguage=de\r\n" matches
        /// "de\r\n", which becomes "de".
        /// </summary>
        public static string GetSaveLanguageAlias(string currentLanguagePath)
        {
            string defaultLanguageAlias = string.Empty;
            if (File.Exists(currentLanguagePath))
            {
                try
                {
                    defaultLanguageAlias = File.ReadAllText(currentLanguagePath, Encoding.UTF8);
                    var mc = new Regex(@"(?<=language=)[^ ]+").Matches(defaultLanguageAlias);
                    defaultLanguageAlias = string.Empty;
                    if (mc.Count > 0)
                    {
                        defaultLanguageAlias = mc[0].Value.Replace("\r\n", "").Trim();
                    }
                }
                catch (Exception ex)
                {
                    _logger?.Log(LogType.ERROR, "LanguageLoader read default language error:"+currentLanguagePath+".", ex);
                }
            }

            return defaultLanguageAlias;
        }

        /// <summary>
        /// A subfolder without a Language.ini is skipped; the folder name is the Key unless the [Info]
        /// section sets Language=. Lines starting with ";;" are comments, and the section markers
        /// themselves fall through both readers.
        /// </summary>
        private static void ReadLocales(string pathLocales)
        {
            foreach (var localeFolder in Directory.EnumerateDirectories(pathLocales))
            {
                string pathLanguageIni = System.IO.Path.Combine(localeFolder, "Language.ini");
                if (!File.Exists(pathLanguageIni)) continue;
                // Each locale gets a fresh table, and the Language is listed before parsing, so a
                // later Language= line still renames the same object.
                Dictionary<string, string> dicCurr = new Dictionary<string, string>();
                var langConfig = new Language()
                {
                    Key = Path.GetFileNameWithoutExtension(localeFolder)
                };
                _configLang.Add(langConfig);

                using (var fileStream = File.OpenRead(pathLanguageIni))
                using (var reader = new StreamReader(fileStream, Encoding.UTF8)
                )
                {
                    bool isReadTranslation = false;
                    bool isReadInfo = false;
                    string line;
                    // A section marker only affects the lines after it: a Language= line before
                    // [Info] is ignored, and once [Translator] is seen every later non-empty,
                    // non-comment line is read as key=value.
                    while ((line = reader.ReadLine()) != null)
                    {
                        if(string.IsNullOrEmpty(line))continue;
                        if(line.StartsWith(";;"))continue;
                        if (isReadTranslation)
                        {
                            // The key is kept as written and only the value is trimmed: "Save =
                            // Save file " stores "Save " -> "Save file"; a repeated key keeps the
                            // later value.
                            var keyVal = line.Split(new[] {'='});
                            dicCurr[keyVal[0]] = keyVal[1].Trim();
                        }else if (isReadInfo)
                        {
                            if (line.StartsWith("Language="))
                            {
                                var keyVal = line.Split(new[] {'='});
                                langConfig.Key = keyVal[1].Trim();
                            }
                            else if (line.StartsWith("Alias="))
                            {
                                var keyVal = line.Split(new[] {'='});
                                langConfig.Alias = keyVal[1].Trim();
                            }
                        }


                        if (line == "[Info]")
                        {
                            isReadInfo = true;
                        }else if (line == "[Translator]")
                        {
                            isReadInfo = false;
                            isReadTranslation = true;
                        }
                    }

                    // Stored under the final Key, so two folders resolving to the same Key leave
                    // only the later table.
                    _languageDictionary[langConfig.Key] = dicCurr;
                }
            }
        }

        /// <summary>
        /// Uses the locale whose Alias is "en", whatever the current locale is, with the same
        /// lookup and fallbacks as _T.
        /// </summary>
        public static string _English(string key, params object[] values)
        {
            var currLocale = _configLang.FirstOrDefault(t => "en".Equals(t.Alias));

            Dictionary<string,string> dicString;
            if (currLocale != null && _languageDictionary.TryGetValue(currLocale.Key, out dicString))
            {
                if (dicString != null && !string.IsNullOrEmpty(key))
                {
                    string val;
                    if (dicString.TryGetValue(key, out val))
                    {
                        if (val != null)
                        {
                            if (values.Length > 0)
                            {
                                val = string.Format(val, values);
                            }

                            return val;
                        }
                    }
                }
            }

            return key;
        }

        /// <summary>
        /// Returns the current locale's text for key, formatted when values are given: "Files: {0}"
        /// with 3 gives "Files: 3". With no current locale, an empty key or an unknown key, the key
        /// itself is returned.
        /// </summary>
        public static string _T(string key, params object[] values)
        {
            Dictionary<string, string> dicString;
            if (_currentLocale != null && _languageDictionary.TryGetValue(_currentLocale.Key,out dicString))
            {
                if (dicString != null && !string.IsNullOrEmpty(key))
                {
                    string val;
                    if(dicString.TryGetValue(key,out val))
                    {
                        if (val != null)
                        {
                            // Without arguments the text is returned as stored, so braces in it
                            // need no escaping.
                            if (values.Length > 0)
                            {
                                val = string.Format(val, values);
                            }

                            return val;
                        }
                    }
                }
            }

            return key;
        }

        /// <summary>
        /// The locale is set, and the message sent, even when language is null. A locale with a
        /// null Alias saves "language=" followed by a line break, which reads back as empty, so the
        /// next Load falls back to "english" or the first locale.
        /// </summary>
        internal static void SetCurrentLanguage(Language language)
        {
            _currentLocale = language;
            if (_currentLocale != null)
            {
                try
                {
                    var saveStr = "[config]\r\nlanguage=" + _currentLocale.Alias + "\r\n";
                    File.WriteAllText(_currentLanguagePath, saveStr, Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    _logger?.Log(LogType.ERROR, "Save default language error." + _currentLanguagePath + ".", ex);
                }
            }

            // The token must match the one TranslationViewModel registers with, or its instances
            // are not refreshed.
            MVVMLight.Messaging.Messenger.Default.Send(new LanguageChangedMessage(_currentLocale),"LanguageChangedMessage");
        }

        internal static List<Language> Languages => _configLang;

        public static Language GetCurrentLanguage()
        {
            return _currentLocale;
        }

        /// <summary>
        /// Appends a site language segment: alias "ja" maps to "jp" and "de" stays "de"; other
        /// aliases, or no locale, return url unchanged. "docs" and "docs/" both become "docs/jp"
        /// for "ja".
        /// </summary>
        public static string ConvertToUrlLanguage(string url)
        {
            string alias = _currentLocale?.Alias;
            string langUrl = string.Empty;
            switch (alias)
            {
                case "ja":
                    langUrl = "jp";
                    break;
                case "de":
                    langUrl = alias;
                    break;
            }

            if (!string.IsNullOrEmpty(langUrl))
            {
                if (!url.EndsWith("/"))
                {
                    return url + "/" + langUrl;
                }
                else
                {
                    return url + langUrl;
                }
            }

            return url;
        }
    }


   

    public static class LanguageExtend
    {
        public static string _T(this string key, params object[] values)
        {
            return LanguageLoader._T(key, values);
        }

        public static string _English(this string key, params object[] values) 
        {
            return LanguageLoader._English(key, values);
        }

        /// <summary>
        /// currentLanguagePath is the path of the file that stores the chosen language, not a
        /// language name.
        /// </summary>
        public static void InitLanguageEnv(this System.Windows.Application application,ILog logger,string currentLanguagePath="")
        {
            // With the default empty path no saved file exists, so the english-or-first fallback
            // chooses the locale.
            LanguageLoader.Load(logger,currentLanguagePath);
        }

        public static List<Language> GetInstallLanguage(this System.Windows.Application application)
        {
           return LanguageLoader.Languages;
        }

        //查看是否需要转换语言路径，部分官网语言与本地化语言冲突，需要修改部分
        public static string ConvertToUrlLanguage(this System.Windows.Application application, string url)
        {
           return LanguageLoader.ConvertToUrlLanguage(url);
        }

        public static void SetCurrentLanguage(this System.Windows.Application application, Language language)
        {
            LanguageLoader.SetCurrentLanguage(language);
        }

        public static Language GetCurrentLanguage(this System.Windows.Application application)
        {
            return LanguageLoader.GetCurrentLanguage();
        }
    }

    public class LanguageChangedMessage
    {
        public LanguageChangedMessage(Language language)
        {
            _language = language;
        }

        private Language _language;
    }

    /// <summary>
    /// Key names the locale's table and comes from the folder name or a Language= line; Alias is
    /// what the saved file stores and what _English and ConvertToUrlLanguage match.
    /// </summary>
    public class Language
    {
        public string Key { get; set; }
        public string Alias { get; set; }
    }
}
