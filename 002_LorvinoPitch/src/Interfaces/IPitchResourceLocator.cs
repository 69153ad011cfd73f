/*
 * Resource locator that adds path getters for the templates folder, its JSON and resource map
 * files, and its XML, thumbnail, preview XML, theme thumbnail and media folders.
 */
using JalleRio.Windows.Core.Interfaces.Platform;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchResourceLocator : IResourceLocator
    {
        string GetTemplatesFolderPath();

        string GetTemplatesJsonPath();

        string GetTemplatesResourceMapJsonPath();

        string GetTemplatesXmlFolderPath();

        string GetTemplatesThumbnailsFolderPath();

        string GetTemplatesPreviewXmlFolderPath();

        string GetTemplatesThemeThumbnailsFolderPath();

        string GetTemplatesMediaFolderPath();
    }
}
