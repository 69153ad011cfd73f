/*
 * Template storage. Lists of TemplateWithJson come either as the latest set or the cached set,
 * single templates and their previews come as XML by name, and thumbnails and assets come as
 * bytes. Deletion and cache setup are synchronous, while loads are asynchronous.
 */
using JalleRio.Windows.Common.Services.Models;
using Lorvino.Pitch.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchTemplateStore
    {
        void DeleteTemplate(Template item);
        Task<IEnumerable<TemplateWithJson>> LoadLatestTemplates();
        Task<IEnumerable<TemplateWithJson>> LoadCachedTemplates();
        Task<string> LoadTemplatesJson();
        /// <summary>
        /// Takes two sequences, one for the order and one for the templates to save; the bool
        /// result reports the outcome.
        /// </summary>
        Task<bool> SaveTemplatesAsync(IEnumerable<TemplateWithJson> templatesOrder, IEnumerable<TemplateWithJson> templatesToSave);
        Task<string> LoadTemplateXml(string name);
        Task<string> LoadTemplatePreviewXml(string name);
        Task<byte[]> LoadThemeThumbnail(string name);
        Task<byte[]> LoadThumbnail(string name);
        Task<byte[]> GetTemplateAsset(string fileName);
        void InitializeTemplateCache();
        TemplateAssetInfo[] GetAssetInfos(Template template);
        TemplateAssetInfo GetThumnailInfo(Template template);
    }
}
