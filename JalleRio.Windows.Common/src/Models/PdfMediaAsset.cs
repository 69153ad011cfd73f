using System.Collections.Generic;

namespace JalleRio.Windows.Common.Models
{
    public class PdfMediaAsset : MediaAsset
    {
        /// <summary>
        /// The 1-based numbers of the pages the presentation shows.
        /// </summary>
        public List<int> PageNumbers { get; set; } = new List<int>();
    }
}
