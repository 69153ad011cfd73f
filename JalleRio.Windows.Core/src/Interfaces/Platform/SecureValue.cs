namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// A value read from <see cref="IPreferencesStorage"/>: the stored text, which converts to
    /// string as it is and to bool by parsing (false when missing or not a bool).
    /// </summary>
    public struct SecureValue
    {
        public SecureValue(string rawValue)
        {
            RawValue = rawValue;
        }

        public string RawValue { get; }

        public static implicit operator string(SecureValue value) => value.RawValue;

        public static implicit operator bool(SecureValue value) => bool.TryParse(value.RawValue, out var result) && result;
    }
}
