namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Processes presentation XML (only registered by the first commit).
    /// </summary>
    public interface ILorvinoXmlProcessor
    {
    }
}
