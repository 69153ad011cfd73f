/*
 * Builds template resource paths beneath the application's install folder. Each path getter joins
 * GetTemplatesFolderPath with a fixed file or folder name. A subclass that overrides only that
 * method therefore moves the whole set. All getters are virtual, so any one of them can also be
 * replaced alone.
 */
using System.IO;
using JalleRio.Windows.Common.Interfaces;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Desktop.Utils;

namespace Lorvino.Pitch.Utils
{
    public class PitchInstalledResourceLocator : InstalledResourceLocator, IPitchResourceLocator
    {
        /// <summary>
        /// These names are shared with subclasses. The cached locator reuses the folder name to
        /// build its per-user path.
        /// </summary>
        protected const string TemplatesFolderName = "Templates";
        protected const string TemplatesFileName = "templates.json";
        protected const string TemplatesResourceMapFileName = "resource_map.json";
        protected const string TemplatesXml = "xml";
        protected const string TemplatesThumbnails = "thumbnails";
        protected const string TemplatesPreviewXml = "preview-xml";
        protected const string TemplatesThemeThumbnails = "theme-thumbnails";
        protected const string TemplatesMedia = "media";

        public PitchInstalledResourceLocator(IUserStoragePathProvider userStoragePathProvider) : base(userStoragePathProvider)
        {
        }

        /// <summary>
        /// Example: an install folder C:\App gives C:\App\editor\Resources\Templates.
        /// </summary>
        public virtual string GetTemplatesFolderPath()
        {
            return Path.Combine(GetInstallFolder(), "editor", "Resources", TemplatesFolderName);
        }

        public virtual string GetTemplatesJsonPath()
        {
            // Resolves through the virtual folder getter, giving <templates
            // folder>\templates.json, so it follows any override of that getter.
            return Path.Combine(GetTemplatesFolderPath(), TemplatesFileName);
        }

        public virtual string GetTemplatesResourceMapJsonPath()
        {
            return Path.Combine(GetTemplatesFolderPath(), TemplatesResourceMapFileName);
        }

        public virtual string GetTemplatesXmlFolderPath()
        {
            return Path.Combine(GetTemplatesFolderPath(), TemplatesXml);
        }

        public virtual string GetTemplatesThumbnailsFolderPath()
        {
            return Path.Combine(GetTemplatesFolderPath(), TemplatesThumbnails);
        }

        public virtual string GetTemplatesPreviewXmlFolderPath()
        {
            return Path.Combine(GetTemplatesFolderPath(), TemplatesPreviewXml);
        }

        public virtual string GetTemplatesThemeThumbnailsFolderPath()
        {
            return Path.Combine(GetTemplatesFolderPath(), TemplatesThemeThumbnails);
        }

        public virtual string GetTemplatesMediaFolderPath()
        {
            return Path.Combine(GetTemplatesFolderPath(), TemplatesMedia);
        }
    }
}
