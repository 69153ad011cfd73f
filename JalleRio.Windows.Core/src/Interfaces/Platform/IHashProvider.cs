namespace JalleRio.Windows.Core.Interfaces.Platform
{
    public interface IHashProvider
    {
        /// <summary>
        /// A hash of the text usable in file names.
        /// </summary>
        string ComputeHash(string text);
    }
}
