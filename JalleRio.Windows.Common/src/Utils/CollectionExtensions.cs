using System.Collections.Generic;
using System.Linq;

namespace JalleRio.Windows.Common.Utils
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// True for null and for a sequence without items.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }
    }
}
