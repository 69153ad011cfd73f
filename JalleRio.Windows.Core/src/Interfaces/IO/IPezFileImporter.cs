/*
 * An import feature whose only member reports whether it is available.
 */
namespace JalleRio.Windows.Core.Interfaces.IO
{
    public interface IPezFileImporter : IFunctionality
    {
    }
}
