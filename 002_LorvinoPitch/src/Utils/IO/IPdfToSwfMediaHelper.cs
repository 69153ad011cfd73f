/*
 * Helpers for media whose PDF pages map to SWF files: decide whether a converted SWF is needed,
 * build the generated entity, and derive per-page file names and URLs, with page 1 as the default.
 */
using System.Collections.Generic;
using JalleRio.Windows.Common.Models;
using Lorvino.Pitch.Models;

namespace Lorvino.Pitch.Utils.IO
{
    public interface IPdfToSwfMediaHelper
    {
        bool IsConvertedSwfNeeded(MediaEntity mediaEntity);

        GeneratedResourceSwfMediaEntity GetGeneratedResourceSwfMediaEntity(MediaEntity mediaEntity);

        string GetSwfMediaFileName(MediaEntity mediaEntity, int pageNumber = 1);

        string GetSwfUrlFromPdfMediaAssetOnlineUrl(MediaEntity mediaEntity, int pageNumber = 1);

        IEnumerable<string> GetSwfUrlsForPdfMediaAssetsPages(IEnumerable<MediaAsset> mediaAssets);
    }
}
