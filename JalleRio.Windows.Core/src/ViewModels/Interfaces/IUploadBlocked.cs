using System.ComponentModel;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Tells whether the user's licence blocks uploading presentations.
    /// </summary>
    public interface IUploadBlocked : INotifyPropertyChanged
    {
    }
}
