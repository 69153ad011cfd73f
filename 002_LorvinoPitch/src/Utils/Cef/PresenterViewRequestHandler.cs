/*
 * Connects the presenter view's resource handler to the shared CEF request handling by passing it
 * to the base request handler, and also keeps it in a field.
 */
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Lorvino.Pitch.Utils.Cef.Interfaces;

namespace Lorvino.Pitch.Utils.Cef
{
    /// <summary>
    /// Cef request hanler impelementation for the presenter view
    /// </summary>
    public class PresenterViewRequestHandler : BaseCefRequestHandler, IPresenterViewRequestHandler
    {
        private readonly IPresenterViewResourceHandler presenterViewResourceHandler;

        public PresenterViewRequestHandler(IPresenterViewResourceHandler presenterViewResourceHandler) : base(presenterViewResourceHandler)
        {
            this.presenterViewResourceHandler = presenterViewResourceHandler;
        }
    }
}
