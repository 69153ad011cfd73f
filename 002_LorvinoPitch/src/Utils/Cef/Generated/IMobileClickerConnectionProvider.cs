/*
 * Mobile clicker connection: ConnectFirstMobileClicker takes a step index and an action index and
 * reports success as a bool, and CancelConnectToMobileClicker abandons a pending attempt.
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
    public interface IMobileClickerConnectionProvider : IEditorServiceProviderBase
    {
        Task CancelConnectToMobileClicker();
        Task<bool> ConnectFirstMobileClicker(int stepIndex, int actionIndex);
    }
}
