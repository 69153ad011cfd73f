using System.Globalization;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The translated user interface texts, by key.
    /// </summary>
    public interface ITranslationManager
    {
        /// <summary>
        /// The text in the current user interface language.
        /// </summary>
        string GetTranslation(string key);

        string GetTranslation(string key, CultureInfo cultureInfo);
    }
}
