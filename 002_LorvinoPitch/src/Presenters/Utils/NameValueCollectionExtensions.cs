using System.Collections.Generic;
using System.Collections.Specialized;

namespace Lorvino.Pitch.Presenters.Utils
{
    public static class NameValueCollectionExtensions
    {
        /// <summary>
        /// The collection as a dictionary; a name with several values keeps them comma-separated,
        /// as the collection reads them. Entries without a name are left out.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this NameValueCollection collection)
        {
            var dictionary = new Dictionary<string, string>();
            foreach (var name in collection.AllKeys)
            {
                if (name != null)
                {
                    dictionary[name] = collection[name];
                }
            }

            return dictionary;
        }
    }
}
