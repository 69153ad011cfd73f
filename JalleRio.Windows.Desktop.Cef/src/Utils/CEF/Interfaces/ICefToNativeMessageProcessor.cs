namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Handles the messages a browser's page sends to the program outside of requests; the browser
    /// keeps it for the runtime's message channel (the stand-in runtime sends none).
    /// </summary>
    public interface ICefToNativeMessageProcessor
    {
    }
}
