using System.ComponentModel;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Shows how many synced presentations the user has, in total, owned and shared with them.
    /// </summary>
    public interface ISyncedLorvinoCountDisplayer : INotifyPropertyChanged
    {
        int SyncedLorvinoCount { get; set; }

        int OwnedSyncedLorvinoCount { get; set; }

        int SharedSyncedLorvinoCount { get; set; }
    }
}
