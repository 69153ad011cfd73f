namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// What the home screen's presentation list shows.
    /// </summary>
    public enum HomeScreenState
    {
        LorvinoList,
        SearchResults
    }
}
