using System.ComponentModel;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The header of the home screen: the name of what is listed, the search box and the sync
    /// status.
    /// </summary>
    public interface IHeaderViewModel : INotifyPropertyChanged, ISearchTextProvider
    {
        string SearchText { get; set; }
    }
}
