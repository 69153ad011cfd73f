using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Answers requests for resources the program generated locally (e.g. converted media).
    /// </summary>
    public interface IGeneratedResourceLoader : IResourceHandler
    {
        /// <summary>
        /// The content of the generated resource behind the media entity, or null when it is not one.
        /// </summary>
        byte[] LoadGeneratedResource(MediaEntity mediaEntity);
    }
}
