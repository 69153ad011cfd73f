namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Handles a link the user clicked inside a view.
    /// </summary>
    public interface ILinkRequestFunctionality
    {
        void LinkRequested(string uri);
    }
}
