/*
 * Creates a new lorvino from a title, a description and a schema version and returns its metadata;
 * the two methods take identical arguments, and CreateLorvinoInLocalStore targets the local store.
 */
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Interfaces;
using Newtonsoft.Json;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public interface ILorvinoDataClient : IEditorServiceProviderBase
    {
        Task<LorvinoMetadata> CreateLorvino(string title, string description, string schemaVersion);
        Task<LorvinoMetadata> CreateLorvinoInLocalStore(string title, string description, string schemaVersion);
    }
}
