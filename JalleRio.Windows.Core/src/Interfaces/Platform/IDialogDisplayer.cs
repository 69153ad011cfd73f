using System;
using System.Reactive;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Shows the program's dialogs; one dialog at a time.
    /// </summary>
    public interface IDialogDisplayer
    {
        IObservable<Unit> DialogRequested { get; }

        IObservable<Unit> DialogClosed { get; }

        bool IsDialogOpened { get; }

        /// <summary>
        /// A message box; configure it with the With… calls, then await it for the answer.
        /// </summary>
        IFluentMessageBox ShowMessageStripeAsync(I18nString message, I18nString title);

        void ShowInsertMediaWithConversionOfflineErrorMessage(Lid lid);

        ShareDialogResult ShowShareDialogInEditor(LorvinoDescriptor lorvinoDescriptor, ShareSection section);

        Task<ShareDialogResult> ShowShareDialogInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor, ShareSection section);

        Task<ExportPresentationDialogResult> ShowExportPresentationDialogAsync(LorvinoDescriptor lorvinoDescriptor);

        Task<LicenseExpirationDialogResult> ShowLicenseExpirationDialogAsync(UserAccount userAccount, bool hasOnlyOtherLicense);
    }
}
