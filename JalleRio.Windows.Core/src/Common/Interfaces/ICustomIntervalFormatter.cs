namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Formats time spans for display (only injected by the first commit).
    /// </summary>
    public interface ICustomIntervalFormatter
    {
    }
}
