using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.Interfaces
{
    /// <summary>
    /// Request handler of the presenter view's browser.
    /// </summary>
    public interface IPresenterViewRequestHandler : ICefRequestHandler
    {
    }
}
