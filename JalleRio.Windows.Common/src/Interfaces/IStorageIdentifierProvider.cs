namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Names the app's own storage folder, so apps built on the framework keep their data apart.
    /// </summary>
    public interface IStorageIdentifierProvider
    {
        string RootFolderName { get; }
    }
}
