namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// A feature offered on a presentation (export, share, move …) that a build may leave out.
    /// </summary>
    public interface IFunctionality
    {
        bool IsAvailable { get; }
    }
}
