/*
 * Receives loading progress as an event type plus an integer percentage;
 * LorvinoLoadingProgressEventType starts at 1, so zero names no event.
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
    public interface ILorvinoLoadingProgressMonitor : IEditorServiceProviderBase
    {
        Task ReportProgress(LorvinoLoadingProgressEventType eventType, int percentage);
    }
}
