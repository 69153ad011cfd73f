/*
 * Drives the portable-export dialog for one lorvino through its states. InitializeAsync first
 * shows a loading state. It then asks the compatibility checker about the descriptor and keeps the
 * loading state visible for at least a minimum time. After that it switches to either the export
 * state or the incompatible state. ExportState and IsWarningNeeded raise change notifications only
 * when their value really changes, so each transition refreshes bindings once. LorvinoTitle reads
 * a field that only InitializeAsync fills in.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Core.Models.Dialog;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchExportPresentationDialogViewModel : ExportPresentationDialogViewModel, IPitchExportPresentationDialogViewModel
    {
        private readonly IPitchPortableExportCompatibilityChecker portableExportCompatibilityChecker;
        private readonly ISchedulerHelper schedulerHelper;

        /// <summary>
        /// Backing value for LorvinoTitle. It is null until InitializeAsync runs, and assigning it
        /// raises no change notification.
        /// </summary>
        private string lorvinoTitle;
        private PitchExportPortableState exportState;
        private bool warningNeeded;

        public PitchExportPresentationDialogViewModel(ITranslationManager translationManager,
                                                      ILocalizationManager localizationManager,
                                                      IPitchPortableExportCompatibilityChecker portableExportCompatibilityChecker,
                                                      ISchedulerHelper schedulerHelper)
            : base(translationManager, localizationManager)
        {
            this.portableExportCompatibilityChecker = portableExportCompatibilityChecker;
            this.schedulerHelper = schedulerHelper;
        }

        public override string LorvinoTitle => lorvinoTitle;

        public PitchExportPortableState ExportState
        {
            get { return exportState; }
            set
            {
                // Reassigning the current state is ignored, so no duplicate change notification
                // reaches the view.
                if (value == exportState)
                {
                    return;
                }

                exportState = value;
                NotifyOfPropertyChange(() => ExportState);
            }
        }

        public bool IsWarningNeeded
        {
            get { return warningNeeded; }
            set
            {
                if (value == warningNeeded)
                {
                    return;
                }
                warningNeeded = value;
                NotifyOfPropertyChange(() => IsWarningNeeded);
            }
        }

        /// <summary>
        /// Every call restarts at Loading, so calling it again re-runs the whole check for the new
        /// descriptor.
        /// </summary>
        public async Task InitializeAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            // Resets the base dialog's IsWindowsSelected to true on every initialization.
            IsWindowsSelected = true;
            // Loading is set before the awaited check so the view has a state to show while the
            // check runs.
            ExportState = PitchExportPortableState.Loading;

            lorvinoTitle = lorvinoDescriptor.Title;

            // The measure starts before the check, and the using block disposes it after the final
            // state is chosen.
            using (ITimeMeasure time = schedulerHelper.StartTimeMeasure())
            {
                PitchPortableCompatibilityCheckResult result = await portableExportCompatibilityChecker.CheckCompatibilityAsync(lorvinoDescriptor);

                // Awaited after the check, so a check that returns at once still leaves Loading on
                // screen for the minimum time.
                await time.EnsureMinimumLoadingTimePassed();

                switch (result)
                {
                    // Both results allow export, and only Failure adds the warning. For example,
                    // Failure sets IsWarningNeeded to true and ExportState to Export, while
                    // Compatible sets it to false.
                    case PitchPortableCompatibilityCheckResult.Compatible:
                    case PitchPortableCompatibilityCheckResult.Failure:
                        IsWarningNeeded = result == PitchPortableCompatibilityCheckResult.Failure;
                        ExportState = PitchExportPortableState.Export;
                        break;

                    // HasUnknownElements and any value not listed block export. IsWarningNeeded is
                    // left at whatever it was before.
                    case PitchPortableCompatibilityCheckResult.HasUnknownElements:
                    default:
                        ExportState = PitchExportPortableState.Incompatible;
                        break;
                }
            }
        }
    }
}
