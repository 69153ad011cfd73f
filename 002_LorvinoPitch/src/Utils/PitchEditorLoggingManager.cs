/*
 * Writes a flow-action log line: runtime info from the base class is merged into the caller's
 * dictionary, the descriptor's two ids are added, and the whole dictionary is serialized and
 * logged at Fatal level.
 */
using System.Collections.Generic;
using JalleRio.Windows.Logging;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Pitch.Utils
{
    public class PitchEditorLoggingManager : LoggingManagerBase, IPitchEditorLoggingManager
    {
        public void Log(IDictionary<string, object> logValues, LorvinoDescriptor lorvinoDescriptor)
        {
            foreach (var logField in CreateRuntimeInfo())
            {
                // Indexer assignment overwrites any caller value stored under a runtime-info key,
                // and the caller's dictionary is changed in place.
                logValues[logField.Key] = logField.Value;
            }

            var oid = lorvinoDescriptor.Oid;
            var lid = lorvinoDescriptor.Lid;
            // An invalid id is logged as null rather than left out, so both id keys are always
            // present.
            logValues["lorvino_oid"] = oid.IsValid() ? oid.Value : null;
            logValues["desktop_lorvino_id"] = lid.IsValid() ? lid.Value : null;

            string message = SerializationHelper.Serialize(logValues);
            logger.Fatal(LogType.FlowActionLog_V2, message);
        }

        public override Dictionary<string, string> CreateRuntimeInfoFieldKeyMap()
        {
            return new Dictionary<string, string>
            {
                //these log keys are generated in base class named fields. We have to rename them as backend expects these special field names.
                { "os_version", "desktop_os" },
                { "session_id", "desktop_session_id" },
                { "app_version", "desktop_version" },
                { "app_language", "desktop_locale" },
                { "device_id", "desktop_device_id" },
                { "network_status", "desktop_network_status" }
            };
        }
    }
}
