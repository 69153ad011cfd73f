namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// JSON serialization.
    /// </summary>
    public interface ISerializationHelper
    {
        /// <summary>
        /// Returns null when the object cannot be serialized.
        /// </summary>
        string Serialize(object value);

        /// <summary>
        /// Throws when the text is not valid JSON for the type.
        /// </summary>
        T Deserialize<T>(string json);
    }
}
