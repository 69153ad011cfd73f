using JalleRio.Windows.Core.ViewModels.Interfaces;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// The browser runtime as the application starts and ends it; Initialize sets up what the product's
    /// pages need once the runtime runs (e.g. cross-origin whitelist entries).
    /// </summary>
    public abstract class CefRuntimeBase : ICefRuntime
    {
        public abstract void Initialize();

        public virtual void Shutdown()
        {
            CefRuntime.Shutdown();
        }
    }
}
