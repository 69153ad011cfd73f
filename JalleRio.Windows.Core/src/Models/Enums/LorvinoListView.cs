namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// Which presentations the home list shows.
    /// </summary>
    public enum LorvinoListView
    {
        SyncedLorvinoList,
        MyOwnLorvinoList
    }
}
