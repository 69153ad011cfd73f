/*
 * Creates a new item off the calling thread and lets only one creation run at a time. The single
 * executor is acquired first; if that fails, the editor's template chooser is brought forward
 * instead. Otherwise a descriptor is created under the current filter's Fid, and a subscription to
 * the creation-finished stream is registered to release the executor later. The descriptor is then
 * inserted at the top of the list and opened on the UI thread. The executor is released either
 * when no descriptor is produced or when that stream emits.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Utils.Lorvino
{
    /// <summary>
    /// Pitch new lorvino creator.
    /// </summary>
    public class PitchLorvinoCreator : NewLorvinoCreatorBase
    {
        private readonly ILorvinoFilterProvider lorvinoFilterProvider;

        private readonly IPitchLorvinoOpener lorvinoOpener;

        private readonly ILorvinoListViewModel lorvinoListViewModel;

        private readonly ISchedulerHelper schedulerHelper;

        private readonly IPitchTemplateUpdater templateUpdater;

        /// <summary>
        /// Held from a successful TryToAcquire until descriptor creation returns null or the
        /// creation-finished stream emits for the new descriptor; while held, further creation
        /// requests are turned away.
        /// </summary>
        private readonly ISingleExecutor singleExecutor;
        private readonly IPitchDialogDisplayer dialogDisplayer;
        private readonly IPitchViewManager viewManager;
        private readonly ILorvinoCreationFinishedStream lorvinoCreationFinishedStream;

        /// <summary>
        /// Initializes a new instance of the <see cref="PitchLorvinoCreator"/> class
        /// </summary>
        /// <param name="lorvinoStore">The lorvino store.</param>
        /// <param name="lorvinoFilterProvider">The lorvino filter provider.</param>
        /// <param name="lorvinoOpener">The lorvino opener.</param>
        /// <param name="lorvinoListViewModel">The lorvino list view model.</param>
        /// <param name="schedulerHelper">The scheduler helper.</param>
        /// <param name="structuredLogging">Structured logging.</param>
        /// <param name="templateUpdater">The template updater.</param>
        /// <param name="singleExecutor">The single executor.</param>
        /// <param name="dialogDisplayer">The dialog displayer.</param>
        /// <param name="viewManager">The view manager.</param>
        /// <param name="lorvinoCreationFinishedStream">The lorvino creation finished stream.</param>
        public PitchLorvinoCreator(
            ILorvinoStore lorvinoStore,
            ILorvinoFilterProvider lorvinoFilterProvider,
            IPitchLorvinoOpener lorvinoOpener,
            ILorvinoListViewModel lorvinoListViewModel,
            ISchedulerHelper schedulerHelper,
            IStructuredLogging structuredLogging,
            IPitchTemplateUpdater templateUpdater,
            ISingleExecutor singleExecutor,
            IPitchDialogDisplayer dialogDisplayer,
            IPitchViewManager viewManager,
            ILorvinoCreationFinishedStream lorvinoCreationFinishedStream)
            : base(
                lorvinoStore,
                lorvinoListViewModel,
                schedulerHelper,
                structuredLogging)
        {
            this.lorvinoFilterProvider = lorvinoFilterProvider;
            this.lorvinoOpener = lorvinoOpener;
            this.lorvinoListViewModel = lorvinoListViewModel;
            this.schedulerHelper = schedulerHelper;
            this.templateUpdater = templateUpdater;
            this.singleExecutor = singleExecutor;
            this.dialogDisplayer = dialogDisplayer;
            this.viewManager = viewManager;
            this.lorvinoCreationFinishedStream = lorvinoCreationFinishedStream;
        }

        /// <summary>
        /// Creates a new lorvino.
        /// </summary>
        /// <returns>The task polling of the result.</returns>
        public override Task CreateNewLorvinoAsync()
        {
            // The returned task completes once the item is opened or creation is abandoned, so the
            // executor may still be held after it finishes.
            return Task.Run(
                async () =>
                {
                    // A failed acquire means another creation is under way, so the template
                    // chooser is shown again rather than starting a second item.
                    if (!this.singleExecutor.TryToAcquire())
                    {
                        this.viewManager.ActivateEditorWithTemplateChooser();
                        return;
                    }

                    var currentLorvinoFilter = this.lorvinoFilterProvider.CurrentFilter;
                    // A null current filter passes a null Fid, since the null-conditional stops at
                    // the filter.
                    var lorvinoDescriptor = await this.CreateNewLorvinoDescriptorAsync(true, currentLorvinoFilter?.Fid);

                    if (lorvinoDescriptor == null)
                    {
                        // No stream subscription exists yet on this path, so the executor must be
                        // released here or it would stay held.
                        this.singleExecutor.Release();
                        return;
                    }

                    // Registered before inserting and opening, so the release is already wired up
                    // when the editor starts working on the new descriptor.
                    this.TrackNewLorvinoCreationFinished(lorvinoDescriptor);

                    // Only the MyOwnLorvinoList view triggers ShowSyncedPrezis; any other view, or
                    // no filter at all, leaves the filter unchanged.
                    if (currentLorvinoFilter?.LorvinoListView == LorvinoListView.MyOwnLorvinoList)
                    {
                        this.lorvinoFilterProvider.ShowSyncedPrezis();
                    }

                    this.SetEditorClosingAndSavingBehaviour(lorvinoDescriptor);

                    // The card returned by inserting at the top of the list is what the opener
                    // receives, not the bare descriptor.
                    var lorvinoCard = this.lorvinoListViewModel.InsertLorvinoDescriptorToBeginning(lorvinoDescriptor);

                    // This lambda runs on a thread-pool thread because of Task.Run, so opening the
                    // editor is marshalled back to the UI thread.
                    Execute.OnUIThread(() => this.lorvinoOpener.OpenNewLorvino(lorvinoCard));

                });
        }

        /// <summary>
        /// Tracks new lorvino creation.
        /// </summary>
        /// <param name="lorvinoDescriptor">The lorvino descriptor.</param>
        public virtual void TrackNewLorvinoCreationFinished(LorvinoDescriptor lorvinoDescriptor)
        {
            // Each emission of the stream calls Release, observed on the scheduler helper's timer
            // scheduler rather than on the thread that produced it.
            this.lorvinoCreationFinishedStream.GetCreationFinishedStream(lorvinoDescriptor)
                .ObserveOn(this.schedulerHelper.TimerScheduler)
                .Subscribe(_ => this.singleExecutor.Release());
        }
    }
}
