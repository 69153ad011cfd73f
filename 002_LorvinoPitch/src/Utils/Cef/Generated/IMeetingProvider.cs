/*
 * Meeting hooks: HandleUsernameChanged passes the new username, and SetIsRemoteSessionOngoing sets
 * a flag for whether a remote session is under way.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Interfaces;
using Newtonsoft.Json;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public interface IMeetingProvider : IEditorServiceProviderBase
    {
        Task HandleUsernameChanged(string username);
        Task SetIsRemoteSessionOngoing(bool value);
    }
}
