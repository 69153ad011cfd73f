/*
 * Forwards log records from the editor to the logging manager, tagged with the current
 * LorvinoDescriptor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
  public class LoggerProvider : EditorServiceProviderBase, ILoggerProvider
  {
    private readonly IPitchEditorLoggingManager pitchEditorLoggingManager;

    public LoggerProvider(IPitchEditorLoggingManager pitchEditorLoggingManager)
    {
      this.pitchEditorLoggingManager = pitchEditorLoggingManager;
    }

    public Task Log(Dictionary<string, object> logRecord)
    {
      // A null record is dropped without logging or an error, and the method still returns
      // DummyTask.
      if (logRecord != null)
      {
        pitchEditorLoggingManager.Log(logRecord, LorvinoDescriptor);
      }

      return DummyTask;
    }
  }
}
