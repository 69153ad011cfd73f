namespace JalleRio.Windows.Core.Interfaces.Platform
{
    public interface IEmbeddedResourceManager
    {
        /// <summary>
        /// The text of a resource embedded in the program, by its path.
        /// </summary>
        string ReadResourceFile(string resourcePath);
    }
}
