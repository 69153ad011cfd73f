/*
 * Asset loading contract on top of the shared editor provider base: LoadBinaryAsset returns raw
 * bytes for a URI, and LoadRemoteResource returns a response paired with its status code for a
 * URL.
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
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public interface IAssetLoaderProvider : IEditorServiceProviderBase
    {
        Task<byte[]> LoadBinaryAsset(string uri);
        Task<ResponseWithStatusCode> LoadRemoteResource(string url);
    }
}
