/*
 * Every read goes through ReadValue, which opens the app key read-only and turns a missing key, a
 * missing value or a failed access into null. The bool write creates the key path if needed and
 * stores a DWORD of 1 or 0, which the bool read gets back through its int branch.
 */
using System;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using Microsoft.Win32;

namespace JalleRio.Windows.Desktop
{
    /// <summary>
    /// Keeps the values under HKEY_CURRENT_USER\Software\JalleRio\&lt;AppNameRegistryKeySubPath&gt;,
    /// one value per key name. Reads and writes never throw.
    /// </summary>
    public abstract class RegistryStorage : IRegistryStorage
    {
        /// <summary>
        /// With a sub path of "App1", AppKeyPath becomes Software\JalleRio\App1.
        /// </summary>
        private const string CompanyKeyPath = @"Software\JalleRio";

        /// <summary>
        /// The app's subkey under the company key.
        /// </summary>
        public abstract string AppNameRegistryKeySubPath { get; }

        protected string AppKeyPath => CompanyKeyPath + @"\" + AppNameRegistryKeySubPath;

        public bool TryReadPerGlobalBoolValue(RegistryBoolStorageKeys key)
        {
            // The value name is the enum member's name, so renaming a member leaves values stored
            // under the old name unread.
            var value = ReadValue(key.ToString());
            if (value is int intValue)
            {
                return intValue != 0;
            }

            // Anything else reads false: no value, another value kind, or text such as "yes" that
            // bool.TryParse rejects.
            return value is string text && bool.TryParse(text, out var parsed) && parsed;
        }

        public bool TryWriteGlobalBoolValue(RegistryBoolStorageKeys key, bool value)
        {
            try
            {
                using (var appKey = Registry.CurrentUser.CreateSubKey(AppKeyPath))
                {
                    if (appKey == null)
                    {
                        return false;
                    }

                    appKey.SetValue(key.ToString(), value ? 1 : 0, RegistryValueKind.DWord);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string TryReadPerGlobalStringValue(RegistryStringStorageKeys key)
        {
            // Values of another kind, such as the DWORDs the bool write stores, give null.
            return ReadValue(key.ToString()) as string;
        }

        private object ReadValue(string name)
        {
            try
            {
                using (var appKey = Registry.CurrentUser.OpenSubKey(AppKeyPath))
                {
                    return appKey?.GetValue(name);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
