using System;
using System.ComponentModel;
using JalleRio.Windows.Core.Interfaces.Localization;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The sync status line of the home screen header.
    /// </summary>
    public interface ISyncStatusViewModel : INotifyPropertyChanged, IDisposable
    {
        bool IsSyncInProgress { get; }

        I18nString SyncStatusText { get; }
    }
}
