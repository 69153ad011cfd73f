namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Values stored protected on this computer, by name.
    /// </summary>
    public interface IPreferencesStorage
    {
        /// <summary>
        /// The stored value; converts to the stored text, or to bool (false when missing).
        /// </summary>
        SecureValue GetSecureValue(string key);

        bool GetSecureValue(string key, bool defaultValue);

        void StoreSecure(string key, string value);

        /// <summary>
        /// Stores a flag; <paramref name="persistImmediately"/> writes it through at once instead of
        /// with the next save.
        /// </summary>
        void StoreSecure(string key, bool value, bool persistImmediately = false);

        void Remove(string key);
    }
}
