/*
 * Declares how an exception is handed to the diagnostics log.
 */
using System;

namespace JalleRio.Windows.Common.Logging.Interfaces
{
    public interface IDiagnosticsLoggingHelper
    {
        void LogException(Exception exception);
    }
}
