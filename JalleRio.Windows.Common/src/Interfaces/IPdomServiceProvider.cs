using System.Collections.Generic;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Pdom;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Reads and rewrites presentation XML.
    /// </summary>
    public interface IPdomServiceProvider
    {
        /// <summary>
        /// Null when the XML cannot be parsed.
        /// </summary>
        PdomObject ParseXml(string lorvinoXml);

        /// <summary>
        /// Points the media of the XML at their uploaded copies and gives the new XML with its
        /// hash.
        /// </summary>
        /// <param name="uploadedMediaEntities">The uploaded media, keyed by the URL the XML uses.</param>
        ConvertedXmlResult UpdateUploadedMediaEntities(string lorvinoXml, IDictionary<string, UploadMediaEntity> uploadedMediaEntities);

        /// <summary>
        /// The XML in the form the offline (portable) player reads.
        /// </summary>
        ConvertedXmlResult ConvertPitchXmlToPortableCompatibleVersion(string lorvinoXml);
    }
}
