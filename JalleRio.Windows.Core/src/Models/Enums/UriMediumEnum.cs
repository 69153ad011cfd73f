namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The place in the program a web page is opened from, as the page's address records it.
    /// </summary>
    public enum UriMediumEnum
    {
        Help
    }
}
