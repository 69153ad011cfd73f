using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The user's settings kept online (the editor user settings storage reads and writes them).
    /// </summary>
    public interface IUserSettingsService
    {
        /// <summary>
        /// The settings document as JSON ({"boolean_settings": {...}, ...}); null when it
        /// could not be fetched.
        /// </summary>
        Task<string> GetUserSettingsAsync();

        /// <summary>
        /// Stores one boolean setting; false when the server did not take it.
        /// </summary>
        Task<bool> SetBooleanSettingAsync(string key, bool value);
    }
}
