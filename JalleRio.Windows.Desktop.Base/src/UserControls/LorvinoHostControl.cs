using System;
using System.Windows.Controls;
using Caliburn.Micro;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// A view that shows a browser in <see cref="BrowserHost"/>, whose requests go to a
    /// <typeparamref name="TRequestHandler"/> from the container. Disposing it (its window closes)
    /// releases the browser.
    /// </summary>
    public abstract class LorvinoHostControl<TRequestHandler> : UserControl, IDisposable
        where TRequestHandler : class, ICefRequestHandler
    {
        private TRequestHandler requestHandler;
        private bool disposed;

        protected abstract LorvinoBrowserHost BrowserHost { get; }

        /// <summary>
        /// The request handler of this view's browser, taken from the container on first use.
        /// </summary>
        protected TRequestHandler RequestHandler => requestHandler ?? (requestHandler = IoC.Get<TRequestHandler>());

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            var browser = BrowserHost?.LorvinoCefBrowser;
            if (browser == null)
            {
                return;
            }

            BrowserHost.LorvinoCefBrowser = null;
            IoC.Get<ILorvinoCefBrowserDisposer>().DisposeBrowser(browser, requestHandler);
        }
    }
}
