/*
 * Turns a card or a descriptor into a request to the editor state machine. Both public entry
 * points end in the protected OpenLorvino, which first writes an open entry with the
 * presentation's ids and opening mode and then hands the descriptor to the state machine. The
 * returned task is not awaited, so the caller goes on at once. If that task faults, a continuation
 * writes a second entry at error level with the exception.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Opens presentations in an editor through the editor state machine.
    /// </summary>
    public abstract class LorvinoOpener : LoggingFunctionalityBase, ILorvinoOpener
    {
        private readonly IEditorStateMachine editorOpeningStateMachine;

        protected LorvinoOpener(
            ILorvinoListViewModel lorvinoListViewModel,
            IEditorStateMachine editorOpeningStateMachine,
            IFollowLoggingHelper followLoggingHelper,
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            IStructuredLogging structuredLogging)
            : base(structuredLogging)
        {
            this.editorOpeningStateMachine = editorOpeningStateMachine;
        }

        /// <summary>
        /// Opens the presentation for editing (used for links that point at a presentation).
        /// </summary>
        public virtual void OpenLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
            // Links always open in Edit mode, whatever mode a caller might want.
            OpenLorvino(lorvinoDescriptor, LorvinoOpeningMode.Edit);
        }

        public virtual void OpenLorvino(ILorvinoCardViewModel lorvinoCardViewModel, LorvinoOpeningMode openingMode)
        {
            // Only the card's descriptor is passed on; the card itself plays no further part in
            // opening.
            OpenLorvino(lorvinoCardViewModel.LorvinoDescriptor, openingMode);
        }

        /// <summary>
        /// Logs the opening and starts the editor without waiting for it to settle; a failure is
        /// logged as an error.
        /// </summary>
        protected virtual void OpenLorvino(LorvinoDescriptor lorvinoDescriptor, LorvinoOpeningMode openingMode)
        {
            // The entry is written before the open starts, so it is logged even when the open
            // later fails.
            StructuredLogging
                .CreateLogEntry(ActionLogFieldValues.Open, ObjectLogFieldValues.Editor, TriggerLogFieldValues.UserAction)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithField("opening_mode", openingMode.ToString())
                .Log();

            // OnlyOnFaulted means the continuation does not run when the open succeeds or is
            // cancelled, so a cancelled open logs nothing. failed.Exception is the task's
            // AggregateException.
            editorOpeningStateMachine.OpenLorvinoAsync(lorvinoDescriptor, openingMode)
                .ContinueWith(
                    failed => StructuredLogging
                        .CreateLogEntry(ActionLogFieldValues.Open, ObjectLogFieldValues.Editor, TriggerLogFieldValues.UserAction)
                        .WithLorvinoIds(lorvinoDescriptor)
                        .AddExceptionInformationIfNotNull(failed.Exception)
                        .LogError(),
                    TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
