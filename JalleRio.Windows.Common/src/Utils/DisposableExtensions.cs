using System;
using System.Collections.Generic;
using System.Linq;

namespace JalleRio.Windows.Common.Utils
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Disposes every item, skipping nulls. It works on a copy, so a Dispose that changes the
        /// collection does not break the loop; the collection itself is left as it is.
        /// </summary>
        public static void DisposeAll(this IEnumerable<IDisposable> disposables)
        {
            foreach (var disposable in disposables.ToList())
            {
                disposable?.Dispose();
            }
        }
    }
}
