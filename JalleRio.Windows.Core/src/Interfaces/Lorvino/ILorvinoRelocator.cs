namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Moves a presentation between the local and the synced store.
    /// </summary>
    public interface ILorvinoRelocator : IFunctionality
    {
    }
}
