/*
 * Groups the outcome of a template check: the templates to sync, the remote list, the existing
 * list and the thumbnails to check. The properties are get-only and are set once by the
 * constructor.
 */
using System.Collections.Generic;
using Lorvino.Pitch.Utils.TemplateUpdate;
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Pitch.Utils
{
    public class CheckForTemplateUpdateOrNewTemplateResult
    {
        public CheckForTemplateUpdateOrNewTemplateResult(PitchTemplateSyncInfo[] templatesToDownloadOrUpdate, TemplateWithJson[] remoteTemplateList, IEnumerable<TemplateWithJson> existingTemplateList, IEnumerable<TemplateWithJson> templateThumbnailsToCheck)
        {
            TemplatesToSyncList = templatesToDownloadOrUpdate;
            DownloadedTemplateList = remoteTemplateList;
            ExistingTemplateList = existingTemplateList;
            TemplateThumbnailsToCheck = templateThumbnailsToCheck;
        }

        /// <summary>
        /// Empty result: every collection is a zero-length array rather than null, so callers can
        /// enumerate it without null checks.
        /// </summary>
        public CheckForTemplateUpdateOrNewTemplateResult() : this(
            new PitchTemplateSyncInfo[0],
            new TemplateWithJson[0],
            new TemplateWithJson[0],
            new TemplateWithJson[0])
        { }

        public PitchTemplateSyncInfo[] TemplatesToSyncList { get; }
        public TemplateWithJson[] DownloadedTemplateList { get; }
        public IEnumerable<TemplateWithJson> ExistingTemplateList { get; }
        public IEnumerable<TemplateWithJson> TemplateThumbnailsToCheck { get; }
    }
}
