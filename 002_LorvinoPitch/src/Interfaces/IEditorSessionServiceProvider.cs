/*
 * Looks up an editor service provider by its service name string.
 */
using Lorvino.Pitch.Utils.Interfaces;

// ReSharper disable once CheckNamespace
namespace Lorvino.Pitch.Interfaces
{
    public interface IEditorSessionServiceProvider
    {
        IEditorServiceProviderBase GetServiceProvider(string serviceName);
    }
}
