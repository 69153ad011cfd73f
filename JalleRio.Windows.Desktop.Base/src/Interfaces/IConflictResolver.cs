namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// Resolves a conflict between the local and the server copy of a presentation.
    /// </summary>
    public interface IConflictResolver
    {
    }
}
