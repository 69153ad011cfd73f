/*
 * Passes the editor's template and theme requests through to IPitchTemplateStore. Each name-based
 * loader returns a completed task holding null for a null or empty name, without calling the
 * store. Otherwise it returns the store's task directly, without awaiting it.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class TemplateProvider : EditorServiceProviderBase, ITemplateProvider
    {
        readonly IPitchTemplateStore templateStore;

        public TemplateProvider(IPitchTemplateStore templateStore)
        {
            this.templateStore = templateStore;
        }

        /// <summary>
        /// Takes no argument to check, so the store's task is returned as is.
        /// </summary>
        public Task<string> GetRawTemplates()
        {
            return this.templateStore.LoadTemplatesJson();
        }

        public Task<string> LoadTemplateXml(string name)
        {
            // Guard shared by all four loaders: null and "" short-circuit, while a whitespace name
            // such as " " still reaches the store.
            if (string.IsNullOrEmpty(name))
            {
                return Task.FromResult<string>(null);
            }

            return this.templateStore.LoadTemplateXml(name);
        }

        public Task<string> LoadTemplatePreviewXml(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return Task.FromResult<string>(null);
            }

            return this.templateStore.LoadTemplatePreviewXml(name);
        }

        public Task<byte[]> LoadThemeThumbnail(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return Task.FromResult<byte[]>(null);
            }

            return this.templateStore.LoadThemeThumbnail(name);
        }

        public Task<byte[]> LoadThumbnail(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return Task.FromResult<byte[]>(null);
            }

            return this.templateStore.LoadThumbnail(name);
        }
    }
}
