/*
 * Co-editing event contract: ConnectionClosed reports that the connection closed, and
 * ShowMakeACopyDialog receives the original lorvino ID, its XML and the locally stored session
 * state for the copy dialog.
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
    public interface ICoeditEventHandlerProvider : IEditorServiceProviderBase
    {
        Task ConnectionClosed();
        Task ShowMakeACopyDialog(string originalLorvinoId, string lorvinoXml, LocallyStoredSessionState sessionState);
    }
}
