/*
 * Persists string preferences as one JSON object in a file under the storage root, encrypted with
 * ProtectedData for the current Windows user. The dictionary is read from the file on the first
 * access through Values and then kept in memory, so later changes to the file are not seen. Every
 * public method holds the same lock. Each string write rewrites the whole file, while bool writes
 * can be left pending until the next save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using Newtonsoft.Json;

namespace JalleRio.Windows.Core.Utils.Preferences
{
    /// <summary>
    /// Keeps the values as one JSON object in a file in the program's storage root, encrypted for
    /// the current Windows user (ProtectedData). A file that is missing or cannot be read counts
    /// as empty.
    /// </summary>
    public class PreferencesStorage : IPreferencesStorage
    {
        public const string FileName = "preferences.dat";

        // Taken as a factory: the storage path provider itself needs the preferences data storage,
        // which needs this storage, so it can only be resolved once they are built.
        private readonly Func<IUserStoragePathProvider> userStoragePathProvider;
        private readonly object sync = new object();

        /// <summary>
        /// Null until the first access through Values; Save serializes this field directly, which
        /// is safe because every caller has already gone through Values.
        /// </summary>
        private Dictionary<string, string> values;
        /// <summary>
        /// Set by bool writes that skipped saving and cleared by every save, so the next string
        /// write or effective removal also persists them.
        /// </summary>
        private bool hasUnsavedValues;

        public PreferencesStorage(Func<IUserStoragePathProvider> userStoragePathProvider)
        {
            this.userStoragePathProvider = userStoragePathProvider;
        }

        /// <summary>
        /// Asks the factory on every access, so the path follows whatever storage root the provider
        /// returns at that moment.
        /// </summary>
        private string FilePath => Path.Combine(userStoragePathProvider().LorvinoStorageRoot, FileName);

        public SecureValue GetSecureValue(string key)
        {
            lock (sync)
            {
                return new SecureValue(Values.TryGetValue(key, out var value) ? value : null);
            }
        }

        public bool GetSecureValue(string key, bool defaultValue)
        {
            lock (sync)
            {
                // A missing key or a value that is not a bool gives the default; bool.TryParse
                // ignores case, so a stored "True" reads true and "yes" reads defaultValue.
                return Values.TryGetValue(key, out var value) && bool.TryParse(value, out var flag) ? flag : defaultValue;
            }
        }

        public void StoreSecure(string key, string value)
        {
            lock (sync)
            {
                Values[key] = value;
                Save();
            }
        }

        public void StoreSecure(string key, bool value, bool persistImmediately = false)
        {
            lock (sync)
            {
                // Stored as bool.ToString(), i.e. "True" or "False", which the bool overload of
                // GetSecureValue reads back.
                Values[key] = value.ToString();
                if (persistImmediately)
                {
                    Save();
                }
                else
                {
                    hasUnsavedValues = true;
                }
            }
        }

        public void Remove(string key)
        {
            lock (sync)
            {
                // Saves when the key existed, or when nothing was removed but earlier bool writes
                // are still pending; removing an absent key with nothing pending writes nothing.
                if (Values.Remove(key) || hasUnsavedValues)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Load never returns null, so once loaded the cache holds even an empty dictionary and the
        /// file is not read again.
        /// </summary>
        private Dictionary<string, string> Values => values ?? (values = Load());

        private Dictionary<string, string> Load()
        {
            try
            {
                var json = Encoding.UTF8.GetString(
                    ProtectedData.Unprotect(File.ReadAllBytes(FilePath), null, DataProtectionScope.CurrentUser));
                // A file holding the JSON literal null deserializes to null and is replaced by an
                // empty dictionary.
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException
                                      || e is CryptographicException || e is JsonException)
            {
                // A missing file or folder (both IOExceptions), denied access, data that cannot be
                // decrypted for this user or broken JSON all start from an empty set; other
                // exceptions propagate.
                return new Dictionary<string, string>();
            }
        }

        private void Save()
        {
            // Read once so the directory creation and the write use the same path even if the
            // provider's answer changes.
            var filePath = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            var json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(values));
            File.WriteAllBytes(filePath, ProtectedData.Protect(json, null, DataProtectionScope.CurrentUser));
            hasUnsavedValues = false;
        }
    }
}
