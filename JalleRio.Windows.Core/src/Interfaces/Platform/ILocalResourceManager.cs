namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Resources kept next to the program.
    /// </summary>
    public interface ILocalResourceManager
    {
        /// <summary>
        /// The folder the presentation fonts are kept in (created when missing).
        /// </summary>
        string GetFontsFolderPath();
    }
}
