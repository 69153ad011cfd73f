/*
 * Update progress dialog that is itself an observer of both DownloadingUpdate and
 * InstallingUpdate, so one instance can subscribe to both streams. Its progress value, download
 * size, state, release notes and future version are all settable.
 */
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Update;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Utils.Update;
using System;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchUpdateProgressDialogViewModel : IDialogViewModelBaseWithResult<PitchUpdateDialogResult>, IDisposable, IObserver<DownloadingUpdate>,
        IObserver<InstallingUpdate>
    {
        double ProgressValue { get; set; }

        long DownloadSizeInMB { get; set; }

        UpdateProgressDialogState State { get; set; }

        string ReleaseNotes { get; set; }

        string FutureVersion { get; set; }
    }
}
