using JalleRio.Windows.Common.Services.Interfaces;

namespace JalleRio.Windows.Services.Services
{
    /// <summary>
    /// The first commit only passes this service on (to the template store) and calls none of its
    /// members; fonts themselves are downloaded through the binary downloader.
    /// </summary>
    public class FontDownloaderService : IFontDownloaderService
    {
    }
}
