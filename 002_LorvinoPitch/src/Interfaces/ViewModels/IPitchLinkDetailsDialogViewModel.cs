/*
 * Dialog for creating or editing a revocable link. Initialize takes the parent-editor flag, the
 * descriptor and the link. Name and the viewer-identification and analytics flags are settable,
 * and AcceptChangesAsync applies them. Separate flags report name format, errors and create or
 * update failure.
 */
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Dialog;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface IPitchLinkDetailsDialogViewModel : IDialogViewModelBaseWithResult<PitchLinkDetailsDialogResult>
    {
        string Title { get; }

        string Name { get; set; }

        bool ViewerIdentificationRequired { get; set; }

        bool VisibleOnAnalytics { get; set; }

        bool IsNewLink { get; }

        bool IsWorkInProgress { get; }

        bool IsAcceptChangesButtonEnabled { get; }

        bool IsAnalyticsAvailable { get; }

        bool HasError { get; }

        bool IsNameFormatValid { get; }

        bool CreateFailed { get; }

        bool UpdateFailed { get; }

        Task AcceptChangesAsync();

        bool IsUpgradeAvailable { get; }

        void Initialize(bool isParentEditor, LorvinoDescriptor lorvinoDescriptor, PitchRevocableLink link);

        /// <summary>
        /// Wraps a PitchLinkDetailsAction, which is LinkGenerated, LinkUpdated or Cancel, into the
        /// dialog's result type.
        /// </summary>
        PitchLinkDetailsDialogResult CreateNewResult(PitchLinkDetailsAction userAction);

        Task ShowUpsellDialogAsync();
    }
}
