namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The kind of file an export writes.
    /// </summary>
    public enum ExportType
    {
        PbizFile
    }
}
