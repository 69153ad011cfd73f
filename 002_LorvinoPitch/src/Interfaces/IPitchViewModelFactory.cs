/*
 * Creates the pitch dialog view models. Seven creators take exactly the arguments of the
 * Initialize or InitializeAsync method on the interface they return: template sync, privacy,
 * conflict resolution, trial expired, export presentation, link details and upsell. The share and
 * update progress creators take no arguments.
 */
using System.Diagnostics.CodeAnalysis;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Interfaces
{
    [SuppressMessage("ReSharper", "UnusedMethodReturnValue.Global")]
    public interface IPitchViewModelFactory : IViewModelFactory
    {
        /// <summary>
        /// Takes no arguments; the returned dialog gets its values through its settable properties
        /// and its observer callbacks.
        /// </summary>
        IPitchUpdateProgressDialogViewModel CreateUpdateProgressDialogViewModel();

        IPitchTemplateDialogViewModel CreateTemplateSyncProgressDialogViewModel(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Takes no arguments, so the returned share dialog gets its descriptor through
        /// InitializeShareDialog or its LorvinoDescriptor setter.
        /// </summary>
        IPitchShareDialogViewModel CreatePitchShareDialogViewModel();

        IPitchLinkSetupDialogViewModel CreateLinkSetupDialogViewModel();

        IPitchPrivacyDialogViewModel CreatePitchPrivacyDialogViewModel(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow);

        IPitchConflictResolutionViewModel CreateConflictResolutionViewModel(LorvinoDescriptor lorvinoDescriptor, bool showInLorvinoDialog, string lorvinoXmlToSave, PitchLorvinoCoeditSessionState coeditSessionStateToSave);

        IPitchTrialExpiredDialogViewModel CreateTrialExpiredDialogViewModel(UserAccount userAccount, bool fromLogin);

        /// <summary>
        /// Takes the same account and login flag as the trial-expired creator above.
        /// </summary>
        IPitchLicenseExpiredDialogViewModel CreateLicenseExpiredDialogViewModel(UserAccount userAccount, bool fromLogin);

        IPitchExportPresentationDialogViewModel CreatePitchExportPresentationDialogViewModel(LorvinoDescriptor lorvinoDescriptor);

        IPitchLinkDetailsDialogViewModel CreateLinkDetailsDialogViewModel(bool isParentEditor, LorvinoDescriptor lorvinoDescriptor, PitchRevocableLink link);

        IPitchPdfExportViewModel CreatePdfExportViewModel(LorvinoDescriptor lorvinoDescriptor);

        IPitchUpsellDialogViewModel CreateUpsellDialogViewModel(LorvinoDescriptor lorvinoDescriptor, UpsellDialogType upsellDialogType, UpsellDialogSource dialogSource);
    }
}
