/*
 * Checks whether a lorvino's XML can go into a portable export by running a native compatibility
 * checker on the stored XML file. The native call runs inside a Task.Run task and returns a result
 * code, which is mapped to Compatible, HasUnknownElements or Failure. Unexpected codes and
 * exceptions are logged as errors and returned as Failure rather than thrown; only a null
 * descriptor throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils.Exceptions;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Logging.Utils;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Exceptions;

namespace Lorvino.Pitch.Utils.IO
{
    public class PitchPortableExportCompatibilityChecker : IPitchPortableExportCompatibilityChecker
    {
        private readonly ILorvinoStore lorvinoStore;
        private readonly IStructuredLogging structuredLogging;

        public PitchPortableExportCompatibilityChecker(ILorvinoStore lorvinoStore, IStructuredLogging structuredLogging)
        {
            this.lorvinoStore = lorvinoStore;
            this.structuredLogging = structuredLogging;
        }

        /// <summary>
        /// The DLL path is relative, so it is resolved through the normal native library search at
        /// call time. Cdecl must match the native export.
        /// </summary>
        [DllImport(@"pdomcheck\PdomCompatibilityCheck.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern CheckLorvinoXmlCompatibilityResult HasUnknownElements(string path);

        public async Task<PitchPortableCompatibilityCheckResult> CheckCompatibilityAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            // Checked outside the try block, so this exception reaches the caller instead of
            // becoming Failure.
            if(lorvinoDescriptor == null) throw new ArgumentNullException(nameof(lorvinoDescriptor));
            
            try
            {
                string lorvinoXmlFilePath = this.lorvinoStore.GetLorvinoXmlFilePath(lorvinoDescriptor.Lid);
                CheckLorvinoXmlCompatibilityResult errorCode = await this.PerformCompatibilityCheckAsync(lorvinoXmlFilePath);

                // Any code other than the two known ones counts as a failed check and is logged
                // with its value.
                switch(errorCode)
                {
                    case CheckLorvinoXmlCompatibilityResult.HasUnknownElementsFalse:
                        return PitchPortableCompatibilityCheckResult.Compatible;
                    case CheckLorvinoXmlCompatibilityResult.HasUnknownElementsTrue:
                        this.LogLorvinoNotCompatibleWithPortableExport(lorvinoDescriptor);
                        return PitchPortableCompatibilityCheckResult.HasUnknownElements;
                    default:
                        this.LogPdomCompatibilityCheckFailed(lorvinoDescriptor, errorCode);
                        return PitchPortableCompatibilityCheckResult.Failure;
                }
            }
            catch(Exception ex)
            {
                // Exceptions from resolving the path or from the native call, surfaced by the
                // await, are logged with their details and reported as Failure.
                this.LogPdomCompatibilityCheckFailed(lorvinoDescriptor, exception: ex);

                return PitchPortableCompatibilityCheckResult.Failure;
            }
        }

        private void LogLorvinoNotCompatibleWithPortableExport([CanBeNull] LorvinoDescriptor lorvinoDescriptor)
        {
            if(lorvinoDescriptor == null) return;

            this.structuredLogging
                .Create(ActionLogFieldValues.ExportPortableNotCompatible, ObjectLogFieldValues.Lorvino,
                    TriggerLogFieldValues.System)
                .WithLorvinoIds(lorvinoDescriptor)
                .LogError();
        }

        private void LogPdomCompatibilityCheckFailed(
            [CanBeNull] LorvinoDescriptor lorvinoDescriptor,
            CheckLorvinoXmlCompatibilityResult? errorcode = null,
            Exception exception = null)
        {
            IStructuredLogEntry logEntry = this.structuredLogging.Create(
                    ActionLogFieldValues.ExportPortableCheckPdomFailed,
                    ObjectLogFieldValues.Application, TriggerLogFieldValues.System)
                .WithLorvinoIds(lorvinoDescriptor);

            if (exception != null)
            {
                logEntry = logEntry.AddExceptionInformationIfNotNull(exception);
            }

            // When a result code is given, its ToString text becomes the error message; otherwise
            // the entry is logged without one.
            if(errorcode != null)
            {
                logEntry.LogError(errorcode.ToString());
            }
            else
            {
                logEntry.LogError();
            }
        }

        /// <summary>
        /// Virtual so the native call can be replaced. Task.Run keeps the blocking native call off
        /// the calling thread.
        /// </summary>
        public virtual async Task<CheckLorvinoXmlCompatibilityResult> PerformCompatibilityCheckAsync(string path)
        {
            return await Task.Run(() => HasUnknownElements(path));
        }
    }
}
