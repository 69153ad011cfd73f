using System.Collections.Generic;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// The presentations stored on this computer: descriptors and XML.
    /// </summary>
    public interface ILorvinoStore
    {
        /// <summary>
        /// The descriptors loaded or added so far.
        /// </summary>
        IReadOnlyList<LorvinoDescriptor> LorvinoDescriptors { get; }

        /// <summary>
        /// Reads the descriptors of every stored presentation, once per signed-in account; a later
        /// call waits for that load.
        /// </summary>
        Task<IReadOnlyList<LorvinoDescriptor>> LoadLorvinoDescriptorsAsync();

        /// <summary>
        /// Forgets the signed-out account's descriptors; the next load reads the folder of the
        /// account signed in then.
        /// </summary>
        void UnloadLorvinoDescriptors();

        /// <summary>
        /// Creates, stores and returns the descriptor of a new empty local presentation.
        /// </summary>
        Task<LorvinoDescriptor> CreateNewLocalLorvino();

        Task<bool> SaveLorvinoDescriptorAsync(LorvinoDescriptor lorvinoDescriptor);

        Task<string> GetLorvinoXmlContent(Lid lid);

        Task<bool> SaveLorvinoXmlAsync(Lid lid, string lorvinoXml);

        string GetLorvinoXmlFilePath(Lid lid);

        /// <summary>
        /// Copies the presentation's media and previews (its subfolders) to another presentation.
        /// </summary>
        Task<bool> CopyLorvinoFilesAsync(Lid sourceLid, Lid targetLid);

        /// <summary>
        /// Forgets the presentation and deletes its files.
        /// </summary>
        Task<bool> DeleteLorvinoAsync(Lid lid);

        /// <summary>
        /// Returns the XML with the online properties of the uploaded media written in.
        /// </summary>
        string UpdateLorvinoXmlWithUploadedMediaEntities(string lorvinoXml, IDictionary<string, UploadMediaEntity> mediaEntities);
    }
}
