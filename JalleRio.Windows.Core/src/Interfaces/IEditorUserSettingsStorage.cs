using System.Threading.Tasks;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// The editor's boolean user settings, kept locally and on the server.
    /// </summary>
    public interface IEditorUserSettingsStorage
    {
        /// <summary>
        /// All settings as a JSON object.
        /// </summary>
        Task<string> GetUserSettingsAsync();

        /// <summary>
        /// The locally stored value; null when the setting was never stored.
        /// </summary>
        Task<bool?> GetSettingValueAsync(string key);

        /// <summary>
        /// The value the server holds; null when it has none.
        /// </summary>
        Task<bool?> GetSettingValueOnServerAsync(string key);

        /// <summary>
        /// Stores the value locally and, when <paramref name="updateServer"/> is set, on the server too.
        /// </summary>
        Task<bool> ChangeUserSettingAsync(string key, bool value, bool updateServer = true);
    }
}
