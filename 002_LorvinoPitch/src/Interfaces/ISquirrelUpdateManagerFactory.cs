/*
 * Creates a Squirrel IUpdateManager from a cancellation token and exposes the release notes URL.
 */
using Squirrel;
using System.Threading;

namespace Lorvino.Pitch.Interfaces
{
    public interface ISquirrelUpdateManagerFactory
    {
        IUpdateManager Create(CancellationToken cancellationToken);

        string ReleaseNotesUrl { get; }
    }
}
