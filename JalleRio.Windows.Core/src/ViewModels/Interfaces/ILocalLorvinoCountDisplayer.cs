using System.ComponentModel;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Shows how many presentations exist only on this computer.
    /// </summary>
    public interface ILocalLorvinoCountDisplayer : INotifyPropertyChanged
    {
    }
}
