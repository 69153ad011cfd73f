namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// A fresh path in the temporary folder.
    /// </summary>
    public class TemporaryFile
    {
        public TemporaryFile(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
    }
}
