namespace JalleRio.Windows.Core.Interfaces.Font
{
    /// <summary>
    /// Font files of presentations and templates (only injected by the first commit).
    /// </summary>
    public interface IFontHelper
    {
    }
}
