/*
 * Reads the editor's user settings from IEditorUserSettingsStorage and deserializes them into
 * UserSettings. It also writes single boolean settings back by key.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class UserSettingsProvider : EditorServiceProviderBase, IUserSettingsProvider
    {
        readonly IEditorUserSettingsStorage editorUserSettingsStorage;
        readonly ISerializationHelper serializationHelper;

        public UserSettingsProvider(IEditorUserSettingsStorage editorUserSettingsStorage, ISerializationHelper serializationHelper)
        {
            this.editorUserSettingsStorage = editorUserSettingsStorage;
            this.serializationHelper = serializationHelper;
        }

        public async Task<UserSettings> LoadUserSettings()
        {
            // The stored settings are turned into a UserSettings object by ISerializationHelper,
            // and any deserialization error surfaces through the returned task.
            var settings = await this.editorUserSettingsStorage.GetUserSettingsAsync();
            return this.serializationHelper.Deserialize<UserSettings>(settings);
        }

        /// <summary>
        /// Returns the storage's bool result unchanged; the key is passed through without any
        /// check.
        /// </summary>
        public async Task<bool> SetUserSetting(string key, bool value)
        {
            return await this.editorUserSettingsStorage.ChangeUserSettingAsync(key, value);
        }
    }
}
