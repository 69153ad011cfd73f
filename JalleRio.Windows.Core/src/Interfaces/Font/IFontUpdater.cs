using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Font;

namespace JalleRio.Windows.Core.Interfaces.Font
{
    public interface IFontUpdater
    {
        /// <summary>
        /// Downloads those of the given font files that are not yet stored locally.
        /// </summary>
        Task<FontUpdateResult> DownloadMissingFontsAsync(IEnumerable<string> fontFileNames, CancellationToken cancellationToken);

        /// <summary>
        /// Downloads the font catalogue again; false when it could not be had.
        /// </summary>
        Task<bool> UpdateFontInformationAsync(CancellationToken cancellationToken);
    }
}
