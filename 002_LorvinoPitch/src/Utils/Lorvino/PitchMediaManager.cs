/*
 * Classifies media URLs as local or remote by host name, and normalises remote ones. Local URLs
 * are kept as given, malformed or relative ones become null, and well-formed absolute ones are
 * passed through the injected URL rewriter.
 */
using System;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Common.Services.Interfaces;

namespace Lorvino.Pitch.Utils.Lorvino
{
    public class PitchMediaManager : MediaManager
    {
        /// <summary>
        /// This host marks a URL as local media, and it is compared case-insensitively, so an
        /// upper-case host also matches.
        /// </summary>
        public const string PitchLocalMediaHostName = "lorvino-local";

        private readonly IUrlRewriter urlRewriter;

        public PitchMediaManager(
            IMediaStore mediaStore,
            IHashProvider hashProvider,
            IBinaryDownloaderService binaryDownloaderService,
            IConnectionHealthChecker connectionHealthChecker,
            IUrlRewriter urlRewriter)
            : base(mediaStore, hashProvider, binaryDownloaderService, connectionHealthChecker)
        {
            this.urlRewriter = urlRewriter;
        }

        public override bool IsLocalUrl(string url)
        {
            try
            {
                // The Uri constructor throws on null, relative or malformed input, and the catch
                // turns any such failure into false. For example, "images/a.png" is not treated as
                // local.
                var uri = new Uri(url);
                return string.Equals(uri.Host, PitchLocalMediaHostName, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        public override string CreateUnifiedMediaUrl(string url)
        {
            // The local check comes first, so a URL on the local host is returned as given without
            // passing the well-formed check or the rewriter.
            if (IsLocalUrl(url))
            {
                //local image
                return url;
            }

            // Relative or malformed strings return null, so callers of this method have to handle
            // a null unified URL.
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                //bad url
                return null;
            }

            return urlRewriter.UniformS3Url(url);
        }
    }
}
