/*
 * Serves template assets by name: GetRawTemplates returns the templates as one raw string,
 * template XML and preview XML come back as strings, and thumbnails and theme thumbnails come back
 * as byte arrays.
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
    public interface ITemplateProvider : IEditorServiceProviderBase
    {
        Task<string> GetRawTemplates();
        Task<string> LoadTemplatePreviewXml(string name);
        Task<string> LoadTemplateXml(string name);
        Task<byte[]> LoadThemeThumbnail(string name);
        Task<byte[]> LoadThumbnail(string name);
    }
}
