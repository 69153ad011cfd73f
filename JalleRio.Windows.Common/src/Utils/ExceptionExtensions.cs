using System;
using System.Linq;

namespace JalleRio.Windows.Common.Utils
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// True for a cancellation, also when it comes wrapped in an AggregateException that holds
        /// nothing else.
        /// </summary>
        public static bool IsCanceledException(this Exception exception)
        {
            if (exception is AggregateException aggregate)
            {
                var inner = aggregate.Flatten().InnerExceptions;
                return inner.Count > 0 && inner.All(IsCanceledException);
            }

            return exception is OperationCanceledException;
        }
    }
}
