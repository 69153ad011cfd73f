using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Lorvino.Pitch.Presenters.Utils
{
    public static class JArrayExtensions
    {
        /// <summary>
        /// Puts the properties of every object in the array (at any depth) in ordinal name order,
        /// so equal content always serializes to the same text. The order of the array's items
        /// is kept.
        /// </summary>
        public static void Sort(this JArray array)
        {
            foreach (var item in array)
            {
                SortProperties(item);
            }
        }

        private static void SortProperties(JToken token)
        {
            if (token is JObject jObject)
            {
                var properties = jObject.Properties().OrderBy(property => property.Name, StringComparer.Ordinal).ToList();
                jObject.RemoveAll();
                foreach (var property in properties)
                {
                    SortProperties(property.Value);
                    jObject.Add(property);
                }
            }
            else if (token is JArray jArray)
            {
                jArray.Sort();
            }
        }
    }
}
