/*
 * Holds the outcome of a missing-font download: a success flag, plus the names of the fonts still
 * missing and of those downloaded.
 */
using System.Collections.Generic;

namespace JalleRio.Windows.Core.Models.Font
{
    /// <summary>
    /// Outcome of downloading missing fonts.
    /// </summary>
    public class FontUpdateResult
    {
        public bool IsSucceeded { get; set; }

        /// <summary>
        /// Both sets start empty, not null, so names can be added right away.
        /// </summary>
        public HashSet<string> MissingFontNames { get; set; } = new HashSet<string>();

        public HashSet<string> DownloadedFontNames { get; set; } = new HashSet<string>();
    }
}
