using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Loads the media a presentation refers to, locally when possible.
    /// </summary>
    public interface ILorvinoMediaLoader
    {
        void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// The media's content, or null when no source has it.
        /// </summary>
        Task<byte[]> LoadMediaAsset(string url);
    }
}
