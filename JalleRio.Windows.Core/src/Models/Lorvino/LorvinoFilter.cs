using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// The filter the home list is shown with: a list view, optionally narrowed to one folder, or
    /// a search.
    /// </summary>
    public class LorvinoFilter
    {
        public LorvinoListView LorvinoListView { get; set; }

        /// <summary>
        /// The online id of the folder shown; null when no folder is chosen.
        /// </summary>
        public string Fid { get; set; }

        /// <summary>
        /// The search text; null or empty when not searching.
        /// </summary>
        public string SearchText { get; set; }

        public bool IsSearching => !string.IsNullOrEmpty(SearchText);
    }
}
