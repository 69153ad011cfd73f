using System;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// An operation that needs the backend was started while offline.
    /// </summary>
    public class UnavailableConnectionException : Exception
    {
        public UnavailableConnectionException() : base("The backend cannot be reached.")
        {
        }
    }
}
