using System;
using Caliburn.Micro;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;

namespace Lorvino.Pitch.Utils.Cef
{
    /// <summary>
    /// Releases the browser of a closing editor, presenter or export view.
    /// </summary>
    public class PitchLorvinoCefBrowserDisposer : ILorvinoCefBrowserDisposer
    {
        /// <summary>
        /// The requests still being answered are stopped first, so the browser does not wait for
        /// them while it closes; the handler is null when the view never made requests.
        /// </summary>
        public void DisposeBrowser(LorvinoCefWebBrowser browser, ICefRequestHandler requestHandler)
        {
            requestHandler?.SignalDisposeRequested();

            if (browser != null)
            {
                // The browser is a WinForms control: it is released on the UI thread.
                Execute.OnUIThread(browser.Dispose);
            }

            (requestHandler as IDisposable)?.Dispose();
        }
    }
}
