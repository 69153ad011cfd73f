/*
 * Keeps the editor's boolean user settings in one JSON document that exists twice: as a local file
 * in the user's content folder and as the copy held by the user settings service. A full read
 * takes the online document as the base and lets local booleans overwrite it, while single-value
 * reads go to one side only. A change writes the local file under a one-slot semaphore and then,
 * if asked, sends that single value online. A missing, empty or unparsable document on either side
 * counts as absent rather than as an error.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// The editor's user settings: a local copy in the user's content folder and the online one.
    /// Both hold the same JSON document, whose boolean settings sit under "boolean_settings".
    /// </summary>
    public class EditorUserSettingsStorage : IEditorUserSettingsStorage
    {
        public const string SettingsFileName = "usersettings.json";
        private const string BooleanSettingsKey = "boolean_settings";

        private readonly IUserSettingsService userSettingsService;
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IRobustFileManager robustFileManager;
        /// <summary>
        /// One-slot gate around the local read-modify-write in ChangeUserSettingAsync, so two
        /// overlapping changes on this instance cannot each read the old file and drop the other's
        /// key; plain reads do not take it.
        /// </summary>
        private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);

        public EditorUserSettingsStorage(
            IUserSettingsService userSettingsService,
            IUserStoragePathProvider userStoragePathProvider,
            IRobustFileManager robustFileManager)
        {
            this.userSettingsService = userSettingsService;
            this.userStoragePathProvider = userStoragePathProvider;
            this.robustFileManager = robustFileManager;
        }

        /// <summary>
        /// Built anew on each access, so it always uses whatever content path the provider returns
        /// at that moment.
        /// </summary>
        private string SettingsFilePath => Path.Combine(userStoragePathProvider.GetPrezisContentPath(), SettingsFileName);

        /// <summary>
        /// The online document when it can be fetched, with the local boolean settings laid over
        /// it; otherwise the local document.
        /// </summary>
        public async Task<string> GetUserSettingsAsync()
        {
            // The local document is never null: ReadLocalAsync falls back to an empty object, so
            // with no local file the offline result is "{}".
            var local = await ReadLocalAsync();
            var online = await ReadOnlineAsync();
            if (online == null)
            {
                return local.ToString(Formatting.None);
            }

            // This adds an empty boolean section to the online document if it has none. Example:
            // online {a:true, b:false} and local {b:true} give {a:true, b:true}, so keys found
            // only online survive and local values win on shared keys.
            var onlineBooleans = GetBooleanSettings(online);
            foreach (var setting in GetBooleanSettings(local))
            {
                onlineBooleans[setting.Key] = setting.Value;
            }

            return online.ToString(Formatting.None);
        }

        public async Task<bool?> GetSettingValueAsync(string key)
        {
            // Reads only the local file; the result is null when the key is missing or its value
            // is not a JSON boolean.
            return ReadBoolean(await ReadLocalAsync(), key);
        }

        /// <summary>
        /// Null when the server has no such setting or cannot be reached.
        /// </summary>
        public async Task<bool?> GetSettingValueOnServerAsync(string key)
        {
            var online = await ReadOnlineAsync();
            return online == null ? null : ReadBoolean(online, key);
        }

        /// <summary>
        /// Writes the local copy, then (when asked) the online one. True only when every write
        /// asked for succeeded.
        /// </summary>
        public async Task<bool> ChangeUserSettingAsync(string key, bool value, bool updateServer = true)
        {
            bool savedLocally;
            await gate.WaitAsync();
            try
            {
                // The read happens inside the gate, so this write keeps any key that a change
                // finishing just before it has saved.
                var local = await ReadLocalAsync();
                // This creates the boolean section if it is missing and overwrites an existing
                // value of any type.
                GetBooleanSettings(local)[key] = value;
                savedLocally = await robustFileManager.WriteTextFileExclusivelyAsync(SettingsFilePath, local.ToString(Formatting.None));
            }
            finally
            {
                gate.Release();
            }

            if (!updateServer)
            {
                return savedLocally;
            }

            bool savedOnline;
            // The server call runs after the gate is released, so a slow network does not hold up
            // other local writes, and any exception from it counts as a failed save.
            try
            {
                savedOnline = await userSettingsService.SetBooleanSettingAsync(key, value);
            }
            catch (Exception)
            {
                savedOnline = false;
            }

            // The local write is not undone when the server fails. For example, a local save that
            // succeeds with a server reply of false returns false, yet the file already holds the
            // new value.
            return savedLocally && savedOnline;
        }

        private async Task<JObject> ReadLocalAsync()
        {
            // An absent, empty or malformed file becomes an empty object, so callers can index it
            // without null checks; exceptions thrown by the file manager itself are not caught
            // here.
            return Parse(await robustFileManager.ReadTextExclusivelyAsync(SettingsFilePath)) ?? new JObject();
        }

        private async Task<JObject> ReadOnlineAsync()
        {
            // Any failure of the service, or an unparsable reply, yields null, the same as having
            // no online data; callers then fall back to the local document.
            try
            {
                return Parse(await userSettingsService.GetUserSettingsAsync());
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static JObject Parse(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            // JSON that is valid but not an object, such as an array, makes JObject.Parse throw a
            // JsonReaderException, which is a JsonException and so also ends in null.
            try
            {
                return JObject.Parse(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static JObject GetBooleanSettings(JObject document)
        {
            // A boolean section holding anything other than an object, such as a string, is
            // replaced by an empty object, and its old value is lost.
            if (!(document[BooleanSettingsKey] is JObject booleans))
            {
                booleans = new JObject();
                document[BooleanSettingsKey] = booleans;
            }

            return booleans;
        }

        private static bool? ReadBoolean(JObject document, string key)
        {
            // Unlike GetBooleanSettings, this never adds a section, so a read does not change the
            // document; a string such as "true" gives null because only Boolean tokens count.
            var token = (document[BooleanSettingsKey] as JObject)?[key];
            return token != null && token.Type == JTokenType.Boolean ? token.Value<bool>() : (bool?)null;
        }
    }
}
