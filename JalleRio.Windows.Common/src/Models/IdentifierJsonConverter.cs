using System;
using System.Globalization;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Reads and writes an Oid, a Lid or a UserId as its plain value, so the backend's "abc" or 42,
    /// a stored account and a stored presentation descriptor all map to the id types. A JSON
    /// number becomes its invariant string form.
    /// </summary>
    public class IdentifierJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Oid) || objectType == typeof(Lid) || objectType == typeof(UserId);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((Identifier)value).Value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var value = Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
            if (objectType == typeof(Oid))
            {
                return Oid.Create(value);
            }

            if (objectType == typeof(Lid))
            {
                return Lid.Create(value);
            }

            return UserId.Create(value);
        }
    }
}
