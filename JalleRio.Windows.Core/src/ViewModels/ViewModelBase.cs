using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// Base of the framework's plain view models: property change notification only.
    /// </summary>
    public abstract class ViewModelBase : PropertyChangedBase
    {
    }
}
