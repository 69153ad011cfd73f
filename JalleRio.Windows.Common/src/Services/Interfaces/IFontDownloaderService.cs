namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Downloads the fonts presentations use. The first commit only passes it on and calls none of
    /// its members.
    /// </summary>
    public interface IFontDownloaderService
    {
    }
}
