/*
 * Loads and saves one lorvino for the editor: metadata and XML come in through GetMetadata and
 * LoadLorvinoXml, and preview images and XML go out through paired methods, one plain and one for
 * the local store.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Interfaces;
using Newtonsoft.Json;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public interface ILorvinoProvider : IEditorServiceProviderBase
    {
        Task<LorvinoMetadata> GetMetadata();
        Task<LoadLorvinoResult> LoadLorvinoXml();
        Task SavePreviewImages(PreviewData previewData);
        Task SavePreviewImagesToLocalStore(PreviewData previewData);
        Task<bool> SaveLorvinoTitle(string newTitle);
        /// <summary>
        /// Saving yields a SaveResult whose Success member is 0, so a default value reads as
        /// success.
        /// </summary>
        Task<SaveResult> SaveLorvinoXml(string lorvinoXml, LocallyStoredSessionState sessionState);
        Task<SaveResult> SaveLorvinoXmlToLocalStore(string lorvinoXml, LocallyStoredSessionState sessionState);
    }
}
