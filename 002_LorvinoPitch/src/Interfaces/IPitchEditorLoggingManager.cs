/*
 * Logging manager whose Log takes a dictionary of named values plus the descriptor they relate to.
 */
using System.Collections.Generic;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchEditorLoggingManager : ILoggingManagerBase
    {
        void Log(IDictionary<string, object> logValues, LorvinoDescriptor lorvinoDescriptor);
    }
}
