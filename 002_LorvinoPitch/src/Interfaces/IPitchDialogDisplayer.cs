using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Dialog;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Models.TemplateUpdate;

namespace Lorvino.Pitch.Interfaces
{
    /// <summary>
    /// Dialog entry points. InEditor variants show over the editor window and return synchronously;
    /// MainWindow and Async variants return tasks.
    /// </summary>
    public interface IPitchDialogDisplayer : IDialogDisplayer
    {
        /// <summary>
        /// Creates and shows <see cref="IUpdateProgressDialogViewModel"/>.
        /// </summary>
        /// <param name="initialState">Initial state of the progress dialog</param>
        /// <param name="updaterVersion">Version of Pitch update.exe</param>
        IPitchUpdateProgressDialogViewModel ShowUpdateDialog(UpdateProgressDialogState initialState, System.Version updaterVersion = null);

        /// <summary>
        /// Creates and shows <see cref="ImportTemplateFromWebDialogViewModel"/> with options specific to template sync in progress.
        ///
        /// Used for determined whether user wants to open it with older version of template or not.
        /// </summary>
        Task<PitchTemplateDialogResult> ShowTemplateSyncInProgressDialogInEditorAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Creates and shows <see cref="ShareViaLinkDialogViewModel"/> that lists Pitch links.
        /// </summary>
        Task<ShareViaLinkDialogResult> ShowShareViaLinkDialogInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Creates and show <see cref="ShareViaLinkDialogViewModel"/> that lists Pitch links in the editor window.
        /// </summary>
        ShareViaLinkDialogResult ShowShareViaLinkInEditor(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Async counterpart of ShowShareViaLinkInEditor.
        /// </summary>
        Task<ShareViaLinkDialogResult> ShowShareViaLinkInEditorAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Creates and shows <see cref="PitchConflictResolutionDialogViewModel"/>.
        /// </summary>
        Task<PitchConflictResolutionDialogResult> ShowLorvinoSynchronizationConflictAsync(LorvinoDescriptor lorvinoDescriptor, bool isInEditor, string lorvinoXmlToSave,
            PitchLorvinoCoeditSessionState lorvinoCoeditSessionState);

        /// <summary>
        /// Creates and shows <see cref="PitchSaveLorvinoFailedBeforeReloadViewModel"/>.
        /// </summary>
        PitchSaveLorvinoFailedBeforeReloadResult ShowSaveLorvinoFailedBeforeReload(IEditorViewModel editorViewModel);

        /// <summary>
        /// Creates and shows the message dialog with the 'Upload Lorvino failed' message.
        /// </summary>
        Task<LorvinoSyncFailureDialogResult> ShowSyncLorvinoFailedAsync(IEditorViewModel editorViewModel);

        /// <summary>
        /// Creates and shows <see cref="PitchTrialExpiredDialogViewModel"/>.
        /// </summary>
        Task<DialogResult> ShowTrialExpiredDialogAsync(UserAccount userAccount, bool fromLogin);

        /// <summary>
        /// Creates and shows <see cref="PitchLicenseExpiredDialogViewModel"/>.
        /// </summary>
        Task<DialogResult> ShowLicenseExpiredDialogAsync(UserAccount userAccount, bool fromLogin);

        /// <summary>
        /// Creates and shows <see cref="PitchLinkDetailsViewModel"/> in the editor.
        /// </summary>
        PitchLinkDetailsDialogResult ShowLinkDetailsDialogInEditor(LorvinoDescriptor lorvinoDescriptor, PitchRevocableLink link);

        /// <summary>
        /// Async counterpart of ShowLinkDetailsDialogInEditor.
        /// </summary>
        Task<PitchLinkDetailsDialogResult> ShowLinkDetailsDialogAsync(LorvinoDescriptor lorvinoDescriptor, PitchRevocableLink link);

        /// <summary>
        /// Creates and shows <see cref="PitchPrivacyDialogViewModel"/>.
        /// </summary>
        Task<PitchPrivacyDialogResult> ShowPitchPrivacyInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Synchronous counterpart shown over the editor window.
        /// </summary>
        PitchPrivacyDialogResult ShowPitchPrivacyInEditor(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// dialogSource records which entry point opened the upsell dialog.
        /// </summary>
        PitchUpsellDialogResult ShowUpsellDialogInEditor(UpsellDialogType upsellDialogType, LorvinoDescriptor lorvinoDescriptor, UpsellDialogSource dialogSource);

        /// <summary>
        /// Main-window variant; it takes no presentation descriptor.
        /// </summary>
        Task<PitchUpsellDialogResult> ShowUpsellDialogInMainWindowAsync(UpsellDialogType upsellDialogType, UpsellDialogSource dialogSource);
    }
}
