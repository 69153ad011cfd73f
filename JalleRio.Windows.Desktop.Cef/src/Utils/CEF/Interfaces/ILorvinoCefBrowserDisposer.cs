namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Releases a browser whose view goes away.
    /// </summary>
    public interface ILorvinoCefBrowserDisposer
    {
        void DisposeBrowser(LorvinoCefWebBrowser browser, ICefRequestHandler requestHandler);
    }
}
