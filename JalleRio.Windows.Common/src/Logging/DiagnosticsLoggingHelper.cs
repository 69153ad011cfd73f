using System;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Logging;

namespace JalleRio.Windows.Common.Logging
{
    public class DiagnosticsLoggingHelper : IDiagnosticsLoggingHelper
    {
        private readonly ILogger logger;

        public DiagnosticsLoggingHelper(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Writes the exception's full text (type, message, inner exceptions, stack trace).
        /// </summary>
        public void LogException(Exception exception)
        {
            logger.Error(LogType.Diagnostics, exception.ToString());
        }
    }
}
