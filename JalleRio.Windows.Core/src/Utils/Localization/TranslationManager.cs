/*
 * Returns the text for a translation key in a culture's language. It falls back to the English
 * table and, for a key no table knows, to the key itself; only an English table is registered
 * here.
 */
using System.Collections.Generic;
using System.Globalization;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Localization
{
    /// <summary>
    /// Looks translation keys up in the table of the asked culture, falling back to English and,
    /// for an unknown key, to the key itself.
    /// </summary>
    public class TranslationManager : ITranslationManager
    {
        private readonly ILocalizationManager localizationManager;
        private readonly IDictionary<string, IReadOnlyDictionary<string, string>> tablesByLanguage =
            new Dictionary<string, IReadOnlyDictionary<string, string>>
            {
                ["en"] = EnglishTranslations.Texts
            };

        public TranslationManager(ILocalizationManager localizationManager)
        {
            this.localizationManager = localizationManager;
        }

        public string GetTranslation(string key)
        {
            // Uses the culture the localization manager reports as current.
            return GetTranslation(key, localizationManager.CurrentUICulture);
        }

        public string GetTranslation(string key, CultureInfo cultureInfo)
        {
            if (key == null)
            {
                // A null key gives an empty string instead of throwing during the dictionary
                // lookup.
                return string.Empty;
            }

            // Tables are keyed by two-letter language name, so en-GB and en-US both resolve to
            // "en"; a null culture also uses "en".
            var language = cultureInfo?.TwoLetterISOLanguageName ?? "en";
            if (tablesByLanguage.TryGetValue(language, out var table) && table.TryGetValue(key, out var text))
            {
                return text;
            }

            // E.g. an unknown key "Foo" returns "Foo".
            return EnglishTranslations.Texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
