/*
 * Privacy dialog. InitializeAsync takes a descriptor and whether the dialog shows in the editor
 * window, and ApplyNewPrivacyAsync takes a new OnlinePrivacyLevels value. Boolean flags expose
 * initializing, error, failure and offline states to the view.
 */
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface IPitchPrivacyDialogViewModel : IDialogViewModelBaseWithResult<PitchPrivacyDialogResult>
    {
        Task InitializeAsync(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow);

        Task ApplyNewPrivacyAsync(OnlinePrivacyLevels newPrivacy);

        bool HasError { get; }
        bool FailedToModifyVisible { get; }
        bool FailedToLoadVisible { get; }
        bool OfflineMessageVisible { get; }
        bool Initializing { get; }
        string Title { get; }
        /// <summary>
        /// Read-only in this interface; a new value goes through ApplyNewPrivacyAsync.
        /// </summary>
        OnlinePrivacyLevels PrivacySetting { get;  }
    }
}
