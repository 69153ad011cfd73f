namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// The root namespace of the program built on the framework (e.g. "Lorvino.Pitch").
    /// </summary>
    public interface IBaseNamespaceProvider
    {
        string BaseNamespace { get; }
    }
}
