/*
 * Single-method contract that asks the host to open the detailed view for the given lorvinoOid,
 * completing asynchronously with no result.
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
    public interface IDetailedViewLauncher : IEditorServiceProviderBase
    {
        Task LaunchDetailedView(string lorvinoOid);
    }
}
