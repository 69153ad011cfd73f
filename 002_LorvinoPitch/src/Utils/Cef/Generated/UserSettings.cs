/*
 * User settings: named boolean flags, a registration date string and a desktop_full flag.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public class UserSettings
    {
        public Dictionary<string, bool> boolean_settings;
        public string registration_date;
        public bool desktop_full;
    }
}
