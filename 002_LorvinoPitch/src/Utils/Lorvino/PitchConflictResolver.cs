using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Dialog;
using JalleRio.Windows.Common.Factory;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Sync.CreationArgs;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Pitch.Utils.Lorvino
{
    /// <summary>
    /// Pitch conflict resolver.
    /// </summary>
    public class PitchConflictResolver : IPitchConflictResolver, IConflictResolver
    {
        private readonly ISyncManager syncManager;

        private readonly IObjectFactory<ISyncCommand, UploadCommandCreationArgs> syncCommandFactory;
        private readonly IPitchLorvinoStore pitchLorvinoStore;
        private readonly IPitchDialogDisplayer dialogDisplayer;

        /// <summary>
        /// Initializes a new instance of the <see cref="PitchConflictResolver"/> class
        /// </summary>
        /// <param name="dialogDisplayer">The dialog displayer.</param>
        /// <param name="syncManager">The sync manager.</param>
        /// <param name="syncCommandFactory">The sync command factory.</param>
        /// <param name="pitchLorvinoStore">The Pitch lorvino store.</param>
        public PitchConflictResolver(
            IPitchDialogDisplayer dialogDisplayer,
            ISyncManager syncManager,
            IObjectFactory<ISyncCommand, UploadCommandCreationArgs> syncCommandFactory,
            IPitchLorvinoStore pitchLorvinoStore)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.syncManager = syncManager;
            this.syncCommandFactory = syncCommandFactory;
            this.pitchLorvinoStore = pitchLorvinoStore;
        }

        /// <summary>
        /// Resolves conflict happening in main window.
        /// </summary>
        /// <param name="lorvinoDescriptor">Lorvino descriptor.</param>
        /// <returns>Task with lorvino conflict resolution result.</returns>
        public async Task ResolveConflictInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            await this.ResolveConflictAsync(lorvinoDescriptor, null, null, null);
        }

        /// <summary>
        /// Resolves conflict happening in editor window.
        /// </summary>
        /// <param name="lorvinoDescriptor">Lorvino descriptor.</param>
        /// <param name="editorViewModel">Editor view model.</param>
        /// <returns>Task with lorvino conflict resolution result.</returns>
        public async Task<PitchConflictResolutionStrategy> ResolveConflictInEditorAsync(
            LorvinoDescriptor lorvinoDescriptor,
            IPitchEditorViewModel editorViewModel)
        {
            return await this.ResolveConflictAsync(lorvinoDescriptor, editorViewModel, null, null);
        }

        /// <summary>
        /// Resolves conflict and merges the new keys.
        /// </summary>
        /// <param name="lorvinoDescriptor">Lorvino descriptor.</param>
        /// <param name="lorvinoXmlToSave">The lorvino Xml to save</param>
        /// <param name="coeditSessionStateToSave">Coedit session state to save.</param>
        /// <param name="editorViewModel">Editor view model.</param>
        /// <returns>Task with lorvino conflict resolution result.</returns>
        public async Task<PitchConflictResolutionStrategy> ForceResolveConflictInEditorWithoutSyncAsync(
            LorvinoDescriptor lorvinoDescriptor,
            string lorvinoXmlToSave,
            PitchLorvinoCoeditSessionState coeditSessionStateToSave,
            IPitchEditorViewModel editorViewModel)
        {
            return await this.ResolveConflictAsync(lorvinoDescriptor, editorViewModel, lorvinoXmlToSave, coeditSessionStateToSave);
        }

        /// <summary>
        /// Resolves conflict resolution.
        /// </summary>
        /// <param name="lorvinoDescriptor">Lorvino descriptor.</param>
        /// <param name="editorViewModel">Editor view model.</param>
        /// <param name="lorvinoXmlToSave">The lorvino Xml to save</param>
        /// <param name="coeditSessionStateToSave">Coedit session state to save.</param>
        /// <returns>Task with lorvino conflict resolution result.</returns>
        public virtual async Task<PitchConflictResolutionStrategy> ResolveConflictAsync(
            LorvinoDescriptor lorvinoDescriptor,
            IPitchEditorViewModel editorViewModel,
            string lorvinoXmlToSave,
            PitchLorvinoCoeditSessionState coeditSessionStateToSave)
        {
            // The dialog runs in editor mode whenever an editor view model is given, and also
            // receives any content waiting to be saved.
            var userInput = await this.dialogDisplayer.ShowLorvinoSynchronizationConflictAsync(
                lorvinoDescriptor,
                isInEditor: editorViewModel != null,
                lorvinoXmlToSave: lorvinoXmlToSave,
                lorvinoCoeditSessionState: coeditSessionStateToSave);

            var action = userInput.UserAction;
            // Cancel returns before anything is saved or queued.
            if (action == PitchConflictResolutionStrategy.Cancel)
            {
                return PitchConflictResolutionStrategy.Cancel;
            }

            // With no XML to save, the presentation's own descriptor is resolved by saving it and
            // queueing a priority upload ahead of ordinary sync commands.
            if (lorvinoXmlToSave == null)
            {
                // Last-modified time is refreshed from the online copy before saving, so the saved
                // descriptor carries it.
                lorvinoDescriptor.UpdateLastModifiedAtFromOnlineIfExist();
                await this.pitchLorvinoStore.SaveLorvinoDescriptorAsync(lorvinoDescriptor);
                var uploadCommand = this.syncCommandFactory.Create(new UploadCommandCreationArgs(lorvinoDescriptor, true));
                this.syncManager.AddPriorityCommand(uploadCommand);
            }
            else
            {
                // With XML supplied the caller always passes an editor view model; here the editor
                // is only returned to its loaded state and no upload is queued.
                editorViewModel.EditorDisplayState = EditorDisplayState.Loaded;
            }

            return action;
        }
    }
}
