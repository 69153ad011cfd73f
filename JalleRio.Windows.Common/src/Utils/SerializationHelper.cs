/*
 * Converts objects to and from JSON with Json.NET's default settings; a serialization error yields
 * null, while a deserialization error reaches the caller.
 */
using JalleRio.Windows.Common.Interfaces;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Utils
{
    public class SerializationHelper : ISerializationHelper
    {
        public string Serialize(object value)
        {
            try
            {
                return JsonConvert.SerializeObject(value);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
