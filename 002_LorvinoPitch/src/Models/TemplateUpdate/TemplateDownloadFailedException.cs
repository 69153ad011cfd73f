using System;
using System.Collections.Generic;
using JalleRio.Windows.Common.Logging.Utils;
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Pitch.Models.TemplateUpdate
{
    /// <summary>
    /// This exception is thrown, when the template failed to be downloaded, either because of HTTP failure, or because of failing or skipping to download a linked file, or because of failing to save it to the harddrive
    /// </summary>
    public class TemplateDownloadFailedException : Exception
    {
        public TemplateDownloadFailedException(string url, string localPath, MediaDownloadResult downloadResult)
            : base($"Download and save failed from {url} to {localPath} because {downloadResult}")
        {
            // A result code is logged only for a failure that is not retryable; otherwise the code
            // stays null.
            NotRetryableErrorCodeToLog = downloadResult.IsNotRetryableFailure() ? downloadResult.ToLogValue() : null;
            MissingFontNames = null;
        }

        /// <summary>
        /// No download result is available, so no error code is recorded.
        /// </summary>
        public TemplateDownloadFailedException(string url, string localPath)
            : base($"Download and save failed from {url} to {localPath}")
        {
            NotRetryableErrorCodeToLog = null;
            MissingFontNames = null;
        }

        /// <summary>
        /// The sequence is enumerated twice, once for the message and once for the property, and is
        /// joined with different separators.
        /// </summary>
        public TemplateDownloadFailedException(IEnumerable<string> notDownloadedFontFileNames)
            : base($"Download fonts failed {string.Join(", ", notDownloadedFontFileNames)}")
        {
            // A font failure always carries a fixed code, so it is treated as not retryable.
            NotRetryableErrorCodeToLog = "font_download_failed";
            MissingFontNames = string.Join(",", notDownloadedFontFileNames);
        }

        /// <summary>
        /// The caller's code appears in both the message and the log field.
        /// </summary>
        public TemplateDownloadFailedException(string errorCodeToLog) : base($"Download template failed because: {errorCodeToLog}")
        {
            NotRetryableErrorCodeToLog = errorCodeToLog;
            MissingFontNames = null;
        }

        public string NotRetryableErrorCodeToLog { get; }
        public string MissingFontNames { get; }
    }
}
