using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Values kept in the registry under the app's key. The reads never throw: a missing or
    /// unreadable value reads as false or null.
    /// </summary>
    public interface IRegistryStorage
    {
        bool TryReadPerGlobalBoolValue(RegistryBoolStorageKeys key);

        /// <summary>
        /// Returns false when the value could not be written.
        /// </summary>
        bool TryWriteGlobalBoolValue(RegistryBoolStorageKeys key, bool value);

        string TryReadPerGlobalStringValue(RegistryStringStorageKeys key);
    }
}
